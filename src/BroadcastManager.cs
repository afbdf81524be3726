using UnityEngine;
using System;
using System.Collections.Generic;

namespace Broadcaster
{
    public class Message
    {
    }
}

/// <summary>
/// Hands each broadcast message to the handlers registered for its type. The manager lives in the
/// current scene, so registrations end with the scene that made them.
/// </summary>
public class BroadcastManager : MonoBehaviour
{
    static BroadcastManager _Instance;

    Dictionary<Type, List<Delegate>> handlers = new Dictionary<Type, List<Delegate>>();

    public static BroadcastManager Instance
    {
        get
        {
            if (_Instance == null)
                _Instance = new GameObject("BroadcastManager").AddComponent<BroadcastManager>();
            return _Instance;
        }
    }

    public void Register<T>(Action<T> handler) where T : Broadcaster.Message
    {
        List<Delegate> list;
        if (!handlers.TryGetValue(typeof(T), out list))
        {
            list = new List<Delegate>();
            handlers[typeof(T)] = list;
        }
        list.Add(handler);
    }

    public void Broadcast<T>(T message) where T : Broadcaster.Message
    {
        List<Delegate> list;
        if (handlers.TryGetValue(typeof(T), out list))
        {
            foreach (Action<T> handler in list.ToArray())
                handler(message);
        }
    }
}
