// Stand-in for the Unity engine: scenes, which the host registers and builds in code.
using System;

namespace UnityEngine.SceneManagement;

public struct Scene
{
    public string name { get; internal set; }
    public int buildIndex { get; internal set; }
}

public static class SceneManager
{
    private static string[] names = new string[0];
    private static Action<int> build;
    private static Scene active;
    private static string pending;
    internal static bool building;

    /// <summary>
    /// The host's side: the scenes in build order, and the method that builds the one of an index.
    /// </summary>
    public static void Register(string[] sceneNames, Action<int> buildScene)
    {
        names = sceneNames;
        build = buildScene;
    }

    public static Scene GetActiveScene() => active;

    public static void LoadScene(string sceneName) => pending = sceneName;

    /// <summary>
    /// At the end of a frame: the scene's objects go, the named one is built and awoken.
    /// </summary>
    internal static void LoadPending()
    {
        if (pending == null)
        {
            return;
        }
        Array.ForEach(Engine.objects.ToArray(), g => g.Kill());
        active = new Scene { name = pending, buildIndex = Array.IndexOf(names, pending) };
        pending = null;
        building = true;
        build(active.buildIndex);
        building = false;
        Engine.Awake(Engine.objects.ToArray());
    }
}
