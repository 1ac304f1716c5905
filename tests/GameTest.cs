using System;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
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
        UnityEngine.Random.InitState(7);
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

    static bool Is(GameObject go, string path)
    {
        string[] parts = path.Split('/');
        return go.name == parts[parts.Length - 1] && (parts.Length == 1 || go.transform.parent != null && go.transform.parent.name == parts[0]);
    }

    /// <summary>The object named NAME or PARENT/NAME, active or not.</summary>
    protected static GameObject Named(string path)
    {
        return Engine.AllObjects.First(go => Is(go, path));
    }

    /// <summary>Whether an object named NAME or PARENT/NAME is on the screen.</summary>
    protected static bool Shown(string path)
    {
        return Engine.AllObjects.Any(go => Is(go, path) && go.activeInHierarchy);
    }

    protected static string Text(string name)
    {
        GameObject go = Named(name);
        return go.GetComponent<TMP_Text>()?.text ?? go.GetComponent<Text>().text;
    }

    protected static float Slider(string name)
    {
        return Named(name).GetComponent<Slider>().value;
    }

    protected static GameObject Player
    {
        get { return Named("Player"); }
    }

    protected static string Money
    {
        get { return Text("Money"); }
    }
}
