using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts a fresh world from cleared PlayerPrefs, with the example's scene builders registered, as a new
/// start of the app: the purchasing scripts' static store is forgotten too.
/// </summary>
public abstract class GameTest
{
    protected GameTest()
    {
        Engine.Reset();
        PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "blockburg-tests.prefs");
        PlayerPrefs.DeleteAll();
        foreach (Type type in new[] { typeof(IAPManager), typeof(CompleteProject.Purchaser) })
        {
            type.GetField("m_StoreController", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            type.GetField("m_StoreExtensionProvider", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }
        MenuBuilder.Register();
    }

    /// <summary>Loads a scene as the example does and lets its Start run.</summary>
    protected static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        Engine.Step();
        Engine.Step();
    }

    /// <summary>Runs one of the example's commands, e.g. Do("click PlayButton").</summary>
    protected static void Do(string command)
    {
        Program.Execute(command.Split(' '));
    }

    protected static T Find<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }
}
