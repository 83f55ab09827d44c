using UnityEngine;
using Xunit;

// The stand-in engine holds one world at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class World
{
    // Starts the game in a scene with the example's own builders and runs its first frame.
    public static void Play(string scene, RuntimePlatform platform = RuntimePlatform.LinuxPlayer)
    {
        Scenes.Register();
        Host.Play(scene);
        Host.platform = platform;
        Host.Frame();
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++) { Host.Frame(); }
    }

    public static KartController Player => GameObject.FindGameObjectWithTag("PlayerKart").GetComponent<KartController>();

    public static Transform Waypoint(int id) => Terrain.activeTerrain.transform.GetChild(0).GetChild(id);

    public static void Near(Vector3 expected, Vector3 actual) =>
        Assert.True(Vector3.Distance(expected, actual) < 0.01f, $"expected {expected}, got {actual}");
}
