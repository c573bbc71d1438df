using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts a fresh run: no objects, a new state and inventory, Random seeded, the host's
/// scenes registered.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected GameTest()
    {
        Engine.Reset();
        Scenes.State = ScriptableObject.CreateInstance<GameCore.GameCurrentState>();
        Scenes.Inventory = ScriptableObject.CreateInstance<InventaryData>();
        Scenes.Register();
        UnityEngine.Random.InitState(7);
    }

    public void Dispose() => Engine.Reset();

    /// <summary>Loads a scene as the host starts it: one frame, after which its Start has run.</summary>
    protected static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        Engine.Frame();
    }

    protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    protected static T[] FindAll<T>() => SceneManager.GetActiveScene().GetRootGameObjects()
        .SelectMany(go => go.GetComponentsInChildren<T>()).ToArray();

    protected static void Click(Vector3 world)
    {
        Input.Click(Camera.main.WorldToScreenPoint(world));
        Engine.Frame();
    }

    /// <summary>Presses the active button of that name, as a player would.</summary>
    protected static void Press(string name)
    {
        GameObject.Find(name).GetComponent<Button>().onClick.Invoke();
        Engine.Frame();
    }
}
