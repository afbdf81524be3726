/*
 * Stores named on/off flags in PlayerPrefs as 1 or 0 under a prefixed key, and runs the callback
 * mapped to a tag whenever its value is set or reapplied. ApplyAllValues pushes stored state to
 * every mapped callback, so tags need mapping first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GameStateManager
{
  static Dictionary<string, Action<bool>> map = new Dictionary<string, Action<bool>>();

  public static void Map(string tag, Action<bool> func)
  {
    // Mapping a tag again replaces its earlier callback.
    map[tag] = func;
  }

  static string Key(string tag)
  {
    return "GS_NYSM2_" + tag;
  }

  public static bool GetValue(string tag, bool defaultValue = true)
  {
    var ret = defaultValue;
    if(Exists(tag))
    {
      ret = (PlayerPrefs.GetInt(Key(tag)) == 1);
    }
    return ret;
  }

  public static void SetValue(string tag, bool value)
  {
    PlayerPrefs.SetInt(Key(tag), (value == true ? 1 : 0));
    ApplyValue(tag);
  }

  public static bool Toggle(string tag, bool defaultValue = true)
  {
    var newValue = !GetValue(tag, defaultValue);
    SetValue(tag, newValue);
    return newValue;
  }

  public static bool ApplyValue(string tag)
  {
    // A tag never saved applies as true, the GetValue default.
    var value = GetValue(tag);

    Action<bool> func;
    if(map.TryGetValue(tag, out func))
    {
      func(value);
    }

    return value;
  }

  public static void ApplyAllValues()
  {
    foreach (var tag in map.Keys)
    {
      GameStateManager.ApplyValue(tag);
    }
  }

  public static bool Exists(string tag)
  {
    return PlayerPrefs.HasKey(Key(tag));
  }

}
