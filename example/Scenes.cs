// The host's part that Unity's editor files hold here: the game's scenes and vehicle prefabs, built
// in code and registered with the stand-in engine. Art is a blank placeholder: empty objects for
// meshes, silent clips with a length.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Scene builders run when the host loads that scene, and prefab builders run on each Instantiate,
/// so every copy is built anew. Register must run before Play, or no scene or kart is found.
/// </summary>
public static class Scenes
{
    public const string First = "Main";

    public static void Register()
    {
        Host.RegisterScene(First, FirstScene);
        Host.RegisterScene("ChooseCar", ChooseCar);
        Host.RegisterScene("TerrainTest", TerrainTest);
        // The arguments are mass, five torque-curve points, four gear ratios and the differential
        // ratio; the truck is heavier and has more torque.
        Host.RegisterPrefab("Vehicles/kart2", () => Vehicle("kart2", 120f, new[] { 40f, 50f, 60f, 55f, 45f }, new[] { 2.0f, 1.6f, 1.3f, 1.1f }, 4.5f));
        Host.RegisterPrefab("Vehicles/truck2", () => Vehicle("truck2", 300f, new[] { 100f, 115f, 130f, 120f, 105f }, new[] { 2.4f, 1.9f, 1.5f, 1.2f }, 4f));
    }

    static void FirstScene()
    {
        GameObject manager = new GameObject("MasterManager");
        manager.AddComponent<MasterManager>();
        // The Text is a child of the manager, so it shares the manager's fate on a scene change:
        // the host destroys only root objects, each with its whole tree.
        Child(manager, "Text", Vector3.zero).AddComponent<Text>();
    }

    static void ChooseCar()
    {
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        // A corner at (-50, 4.5, -50) with size 100 covers x and z from -50 to 50.
        Ground(new Vector3(-50f, 4.5f, -50f), 100f);
        new GameObject("Splash").AddComponent<ParticleSystem>();
        new GameObject("Showroom").AddComponent<Showroom>();
    }

    // Objects start in the order made here, so the camera finds the kart that the LevelController spawns.
    static void TerrainTest()
    {
        // True only when no MasterManager has survived from an earlier scene.
        bool startedHere = !Object.FindObjectOfType(typeof(MasterManager));
        // The ground spans -150 to 150 on x and z, enough for the loop of radius 100 and its
        // 15-unit track band.
        Terrain terrain = Ground(new Vector3(-150f, 10f, -150f), 300f);
        terrain.tag = "Terrain";
        Paint(terrain.terrainData);
        GameObject waypoints = Child(terrain.gameObject, "Waypoints", Vector3.zero);
        waypoints.tag = "Waypoints";
        for (int i = 0; i < 8; i++)
        {
            // A closed loop of radius 100, clockwise seen from above.
            float angle = -i * MathF.PI / 4f;
            Child(waypoints, "Waypoint" + i, new Vector3(100f * MathF.Cos(angle), 10f, 100f * MathF.Sin(angle)));
        }
        new GameObject("Splash").AddComponent<ParticleSystem>();
        new GameObject("LevelController").AddComponent<LevelController>();
        GameObject camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.transform.position = new Vector3(0f, 20f, 0f);
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraController>();
        GameObject canvas = new GameObject("Canvas");
        canvas.AddComponent<Canvas>();
        Child(canvas, "Text", Vector3.zero).AddComponent<Text>();
        // The AI karts start at waypoints 6 and 7, just behind the player's start at 0 on the
        // loop.
        OnTrack("AI 1", "Kart", 6, waypoints.transform).AddComponent<AIController>();
        OnTrack("AI 2", "Kart", 7, waypoints.transform).AddComponent<AIController>();

        // Started directly, as pressing Play in this scene, no MasterManager brings a car: the scene's own kart is driven.
        if (startedHere) { OnTrack("Player", "PlayerKart", 0, waypoints.transform); }
    }

    static GameObject OnTrack(string name, string tag, int waypoint, Transform waypoints)
    {
        GameObject kart = (GameObject)Object.Instantiate(Resources.Load("Vehicles/kart2", typeof(GameObject)));
        kart.name = name;
        kart.tag = tag;
        Vector3 at = waypoints.GetChild(waypoint).position;
        kart.transform.position = at + new Vector3(0f, 0.5f, 0f);
        // (waypoint + 1) % childCount wraps, so a kart on waypoint 7 of 8 faces waypoint 0.
        kart.transform.rotation = Quaternion.LookRotation(waypoints.GetChild((waypoint + 1) % waypoints.childCount).position - at, Vector3.up);
        return kart;
    }

    static Terrain Ground(Vector3 corner, float size)
    {
        GameObject ground = new GameObject("Terrain");
        ground.transform.position = corner;
        ground.AddComponent<TerrainCollider>();
        Terrain terrain = ground.AddComponent<Terrain>();
        terrain.terrainData = new TerrainData { size = new Vector3(size, 0f, size) };
        return terrain;
    }

    // One cell per 10 units: layer 0 the dirt track along the loop, 1 a gravel pit where it passes (0, -100), 2 the outskirts.
    static void Paint(TerrainData data)
    {
        // The map is indexed [z, x, layer], with 30 by 30 cells of 10 units over the 300-unit
        // terrain; each cell sets exactly one layer to 1, and the rest stay 0.
        float[,,] map = new float[30, 30, 3];
        for (int z = 0; z < 30; z++)
        {
            for (int x = 0; x < 30; x++)
            {
                float cellX = x * 10f - 145f, cellZ = z * 10f - 145f;
                // A cell is on the track when its distance from the origin lies between 85 and
                // 115.
                bool track = Math.Abs(MathF.Sqrt(cellX * cellX + cellZ * cellZ) - 100f) < 15f;
                // Example: x = 15, z = 4 gives (5, -105), at a distance of about 105.1, so it is
                // on the track; with z below -70 and |x| below 30, it is gravel, layer 1.
                map[z, x, track ? (cellZ < -70f && Math.Abs(cellX) < 30f ? 1 : 0) : 2] = 1f;
            }
        }
        data.SetAlphamaps(0, 0, map);
    }

    static GameObject Vehicle(string name, float mass, float[] torqueCurve, float[] gearRatio, float differentialRatio)
    {
        GameObject kart = new GameObject(name);
        Rigidbody body = kart.AddComponent<Rigidbody>();
        body.mass = mass;
        TransmissionController transmission = kart.AddComponent<TransmissionController>();
        transmission.Efficiency = 0.8f;
        transmission.DifferentialRatio = differentialRatio;
        transmission.TorqueCurve = torqueCurve;
        transmission.GearRatio = gearRatio;

        // The two front, steered wheels first, left before right on each axle.
        WheelCollider[] wheels = new WheelCollider[4];
        GameObject[] wheelMeshes = new GameObject[4], axleMeshes = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            // 0 is front left, 1 front right, 2 rear left and 3 rear right; the kart is still at
            // the origin with no rotation, so these world positions are also local.
            Vector3 at = new Vector3(i % 2 == 0 ? -0.6f : 0.6f, -0.2f, i < 2 ? 0.7f : -0.7f);
            wheels[i] = Child(kart, "Wheel" + i, at).AddComponent<WheelCollider>();
            wheelMeshes[i] = Child(kart, "WheelMesh" + i, at);
            axleMeshes[i] = Child(kart, "AxleMesh" + i, new Vector3(0f, at.y, at.z));
        }
        KartController controller = kart.AddComponent<KartController>();
        // Private serialized fields, set as Unity's loader sets them.
        foreach ((string field, object value) in new (string, object)[] { ("WheelColliders", wheels), ("WheelMeshes", wheelMeshes), ("AxleMeshes", axleMeshes) })
        {
            // The names must match KartController's private fields; GetField gives null for a
            // wrong name, and the call then throws.
            typeof(KartController).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(controller, value);
        }
        Child(kart, "GravelSmoke", Vector3.zero).AddComponent<ParticleSystem>();

        KartAudio audio = kart.AddComponent<KartAudio>();
        audio.EngineClip = Silence("Engine", 2);
        audio.ScreechClip = Silence("Screech", 1);
        audio.CrashClip = Silence("Crash", 1);

        // Axle 0 pairs wheels 0 and 1 at the front, and axle 2 pairs wheels 2 and 3 at the rear,
        // giving two AntiRollBar components.
        for (int axle = 0; axle < 4; axle += 2)
        {
            AntiRollBar bar = kart.AddComponent<AntiRollBar>();
            bar.WheelL = wheels[axle];
            bar.WheelR = wheels[axle + 1];
            bar.AntiRoll = 5000f;
            bar.RB = body;
        }

        GameObject driver = Child(kart, "Driver", new Vector3(0f, 0.3f, 0f));
        Animation animation = driver.AddComponent<Animation>();
        foreach (string clip in new[] { "SteerLeft", "SteerRight", "Crash" })
        {
            // Each clip is added under its name, so states named SteerLeft, SteerRight and Crash
            // exist before any script starts.
            animation.AddClip(new AnimationClip(), clip);
        }
        driver.AddComponent<DriverAnimationController>();

        kart.AddComponent<Renderer>().materials = new[] { new Material(), new Material() };
        return kart;
    }

    /// <summary>
    /// 44100 samples a second in one channel make the clip's length the seconds given: 2 gives
    /// 88200 samples and 2.0 s.
    /// </summary>
    static AudioClip Silence(string name, int seconds) => AudioClip.Create(name, 44100 * seconds, 1, 44100, false);

    static GameObject Child(GameObject parent, string name, Vector3 position)
    {
        GameObject child = new GameObject(name);
        // Parent is set before position, so the position given is in world space.
        child.transform.parent = parent.transform;
        child.transform.position = position;
        return child;
    }
}
