/*
 * Test helper: runs the example's boot, prefabs and scenes in this process (tests run one at a
 * time: the game and the engine stand-in keep static state), on a fresh or a kept profile.
 */
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
    static Play()
    {
        Host.PersistentDataPath = Path.Combine(Path.GetTempPath(), "unity-tests-" + System.Environment.ProcessId);
    }

    public static string ProfilePath => Path.Combine(Host.PersistentDataPath, "user.dat");

    /// <summary>Destroys everything, then boots to the menu as the example does; a fresh profile unless kept.</summary>
    public static void Boot(int p_seed = 1, bool p_keepProfile = false)
    {
        Host.Reset();
        Popup.count = 0;
        if (!p_keepProfile && File.Exists(ProfilePath))
        {
            File.Delete(ProfilePath);
        }
        Program.Boot(p_seed);
    }

    /// <summary>Loads a scene through the game's SceneSystem and runs until it is up.</summary>
    public static void Scene(string p_name)
    {
        SceneSystem.Load(p_name);
        Host.RunUntil(() => Host.ActiveScene == p_name, 5f);
        Host.Frame();
    }

    public static T Find<T>() where T : Object => Object.FindObjectOfType<T>();
}
