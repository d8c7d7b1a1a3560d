/*
 * Gives the test classes static helpers over Host and Engine, and the assembly attribute below
 * turns off parallel test runs.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the host afresh (the engine's state is static) and plays through its inputs.
public abstract class Scene
{
    protected static void Start(string scene)
    {
        Host.Start(scene);
    }

    protected static string Do(params string[] inputs)
    {
        string shown = "";
        // Each input is fed in order, but only the text shown after the last one is returned; with
        // no inputs the result is "".
        foreach (string input in inputs) shown = Host.Do(input);
        return shown;
    }

    protected static T Find<T>() where T : Component
    {
        return Host.Find<T>();
    }

    protected static string SceneName()
    {
        return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
    }

    protected static bool Asked(string what)
    {
        // Matches by substring against every recorded request.
        return Engine.asked.Exists(a => a.Contains(what));
    }

    protected static WaypointNode Node(int hex)
    {
        // Indexes the pathfinder's node list by hex number.
        return Find<WaypointPathfinder>().nodes[hex];
    }

    // The hex the named triangle stands on.
    protected static int Hex(string triangle)
    {
        // Returns the first node within 0.1 of the triangle's position, or −1 when there is none.
        Vector3 pos = GameObject.Find(triangle).transform.position;
        return Find<WaypointPathfinder>().nodes.FindIndex(n => Vector3.Distance(n.transform.position, pos) < 0.1f);
    }

    protected static string Text(string name)
    {
        return GameObject.Find(name).GetComponent<Text>().text;
    }

    protected static int Shakes()
    {
        // Counts the plays of the camera's AudioSource; the level tests use this to count refused
        // taps.
        return Camera.main.GetComponent<AudioSource>().plays;
    }
}
