using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the host afresh: the engine's state is static and shared.
public abstract class Scene
{
    protected static string Start(string scene)
    {
        return Host.Start(scene);
    }

    protected static string Do(params string[] inputs)
    {
        string shown = "";
        foreach (string input in inputs) shown = Host.Do(input);
        return shown;
    }

    protected static T Find<T>() where T : Component
    {
        return Host.Find<T>();
    }

    protected static bool Asked(string what)
    {
        return Engine.asked.Exists(a => a.Contains(what));
    }
}
