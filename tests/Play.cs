using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the example does, with its own PlayerPrefs file, and plays commands through
/// the host. Every test ends with no script error logged.
/// </summary>
public abstract class Play : IDisposable
{
    protected readonly StringWriter Log = new StringWriter();

    protected Play()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json"));
        Console.SetOut(Log);
        Host.Out = Log;
        Billing.Store.SetPaid(false);
        Engine.Reset();
    }

    /// <summary>Starts with gaze click off, so a long look clicks nothing by itself.</summary>
    protected void Start()
    {
        Host.Start();
        Do("click Gaze Button");
    }

    /// <summary>Opens a level straight away and waits out its fade-in and the prolog's fade.</summary>
    protected Main StartLevel(string level)
    {
        Start();
        SceneManager.LoadScene(level);
        Do("wait 1.1");
        return UnityEngine.Object.FindObjectOfType<Main>();
    }

    /// <summary>Clicks through the dialogue until it closes.</summary>
    protected void SkipDialogue()
    {
        while (Find("Next") != null) Do("click Next", "wait 0.6");
    }

    protected void Do(params string[] commands)
    {
        foreach (var command in commands) Host.Execute(command);
    }

    protected static GameObject Find(string name) { return Host.Find(name); }
    protected static T Find<T>(string name) { return Find(name).GetComponent<T>(); }
    protected static string Scene { get { return SceneManager.GetActiveScene().name; } }

    /// <summary>The items the inventory's slots list now.</summary>
    protected static string[] Listed()
    {
        return UnityEngine.Object.FindObjectsOfType<InventorySlot>().Where(s => s.Item != null).Select(s => s.Item.Name).ToArray();
    }

    protected void FindAll()
    {
        for (int round = 0; round < 10 && Listed().Length > 0; round++)
        {
            foreach (var item in Listed()) Do("click " + item);
            Do("wait 1.1");
        }
    }

    public void Dispose()
    {
        Billing.Store.SetPaid(false);
        Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
        Assert.True(Engine.Errors == 0, Log.ToString());
    }
}
