/*
 * Drives the whole game through World and Host and then checks scene objects found by type or tag.
 * Each test starts a scene with World.Play, sets input (keys, axes, tilt, collisions) or moves
 * bodies by hand, runs one or more frames, and asserts on what the game code did. All tests share
 * one world that World.Play resets, which is why World.cs turns off test parallelization. Motion
 * comes from the flat-terrain physics: grounded wheels push, brake and yaw the body, and gravity
 * pulls a body whose wheels all miss the ground.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class GameTests
{
    /// <summary>
    /// These helpers look the object up on every access, so after a scene load they find the
    /// current one.
    /// </summary>
    static MasterManager Manager => (MasterManager)Object.FindObjectOfType(typeof(MasterManager));

    static Text ManagerText => Manager.GetComponentInChildren<Text>();

    static KartController Shown => (KartController)Object.FindObjectOfType(typeof(KartController));

    [Fact]
    public void StartLoadsTheShowroomThenTheRaceOnReturnOnlyOnce()
    {
        World.Play(Scenes.First);
        MasterManager manager = Manager;
        Assert.Equal("ChooseCar", Application.loadedLevelName);

        Host.Frame();
        Host.PressKey(KeyCode.Return);
        Host.Frame();
        // Unity's bool conversion on an Object is false once it is destroyed, so this checks that
        // the manager outlived the load of the race scene.
        Assert.True(manager);
        Assert.Equal(("TerrainTest", "", "Vehicles/kart2"), (Application.loadedLevelName, ManagerText.text, manager.PlayerCarName));

        Host.Frame();
        // Pressing Return again in the race must not reload it. The same LevelController instance
        // has to survive two more frames.
        Object level = Object.FindObjectOfType(typeof(LevelController));
        Host.PressKey(KeyCode.Return);
        World.Frames(2);
        Assert.Same(level, Object.FindObjectOfType(typeof(LevelController)));
    }

    [Fact]
    public void ShowroomCyclesTheCarsBothWaysAndCirclesTheCameraAroundThem()
    {
        World.Play(Scenes.First);
        Host.Frame();
        MasterManager manager = Manager;
        KartController first = Shown;
        Assert.Equal(("choose your vehicle", "kart2", "Vehicles/kart2"), (ManagerText.text, first.name, manager.PlayerCarName));
        // A wheel of radius r adds brakeTorque / r to the brake sum. That sum is then divided by
        // mass, so a brake torque equal to the mass gives the same stop per step for any kart.
        // With four grounded wheels of radius 0.5 the stop is 8 * dt.
        Assert.Equal(first.GetComponent<Rigidbody>().mass, first.GetComponentInChildren<WheelCollider>().brakeTorque);

        Host.PressKey(KeyCode.RightArrow);
        Host.Frame();
        // The kart shown before the switch is expected to be destroyed, not just hidden.
        Assert.False(first);
        Assert.Equal(("truck2", "Vehicles/truck2"), (Shown.name, manager.PlayerCarName));
        // With two cars the list wraps both ways: right from truck2 and left from kart2 each give
        // the other car.
        Host.PressKey(KeyCode.RightArrow);
        Host.Frame();
        Assert.Equal("kart2", Shown.name);
        Host.PressKey(KeyCode.LeftArrow);
        Host.Frame();
        Assert.Equal("truck2", Shown.name);

        Transform camera = Camera.main.transform;
        // The camera orbits at a horizontal radius of 10 and a height of 5, checked to 3 decimals,
        // and faces the shown car.
        Assert.Equal(10f, new Vector3(camera.position.x, 0f, camera.position.z).magnitude, 3);
        Assert.Equal(5f, camera.position.y, 3);
        World.Near((Shown.transform.position - camera.position).normalized, camera.forward);
    }

    [Fact]
    public void RaceFromTheMenuSpawnsTheChosenCarAboveItsWaypointWithASpeedometer()
    {
        World.Play(Scenes.First);
        Host.PressKey(KeyCode.Return);
        World.Frames(2);
        KartController player = World.Player;
        Assert.Equal("kart2", player.name);
        World.Near(World.Waypoint(0).position + new Vector3(0f, 3f, 0f), player.transform.position);
        World.Near((World.Waypoint(1).position - World.Waypoint(0).position).normalized, player.transform.forward);

        Rigidbody body = player.GetComponent<Rigidbody>();
        body.velocity = player.transform.forward * 20f;
        Host.Frame();
        // The expected text uses the velocity after the frame, because the step changes it through
        // gravity while airborne and through drag. The unchanged 20 * 1.75 = 35 would not always
        // hold.
        Assert.Equal(((int)(body.velocity.magnitude * 1.75f)).ToString(), ManagerText.text);
    }

    [Fact]
    public void RaceStartedDirectlyDrivesTheScenesKartAndPaintsTheAiKarts()
    {
        World.Play("TerrainTest");
        KartController player = World.Player;
        // Starting the race scene directly keeps the scene's own "Player" kart, and only one
        // object carries the PlayerKart tag.
        Assert.Equal("Player", player.name);
        Assert.Single(GameObject.FindGameObjectsWithTag("PlayerKart"));

        foreach (GameObject kart in GameObject.FindGameObjectsWithTag("Kart"))
        {
            foreach (Material material in kart.GetComponent<Renderer>().materials)
            {
                // Sorting the channels means the smallest must be 0, the largest 1 and the middle
                // anything in between. That admits exactly the fully saturated hues.
                float[] channels = new[] { material.color.r, material.color.g, material.color.b }.OrderBy(value => value).ToArray();
                Assert.Equal(0f, channels[0]);
                Assert.InRange(channels[1], 0f, 1f);
                Assert.Equal(1f, channels[2]);
            }
        }

        Rigidbody body = player.GetComponent<Rigidbody>();
        body.velocity = player.transform.forward * 12f;
        Host.Frame();
        // The speedometer is read from the scene's Canvas here, not from the menu manager.
        Text text = ((Canvas)Object.FindObjectOfType(typeof(Canvas))).GetComponentInChildren<Text>();
        Assert.Equal(((int)(body.velocity.magnitude * 1.75f)).ToString(), text.text);
    }

    [Fact]
    public void KeyboardDrivesTheRearWheelsSteersTheFrontBrakesAndResets()
    {
        World.Play("TerrainTest");
        KartController player = World.Player;
        Rigidbody body = player.GetComponent<Rigidbody>();
        TransmissionController gearbox = player.GetComponent<TransmissionController>();
        WheelCollider[] wheels = player.GetComponentsInChildren<WheelCollider>();

        Host.SetAxis("Fire1", 1f);
        Host.SetAxis("Horizontal", 1f);
        Host.SetAxis("Jump", 1f);
        Host.Frame();
        // GetComponentsInChildren lists the two front wheels first. So only the last two get motor
        // torque and only the first two steer, 25 degrees at a full Horizontal axis.
        float torque = gearbox.TorqueCurve[0] * (gearbox.GearRatio[0] * gearbox.DifferentialRatio * gearbox.Efficiency);
        Assert.Equal(new[] { 0f, 0f, torque, torque }, wheels.Select(wheel => wheel.motorTorque));
        Assert.Equal(new[] { 25f, 25f, 0f, 0f }, wheels.Select(wheel => wheel.steerAngle));
        Assert.All(wheels, wheel => Assert.Equal(body.mass, wheel.brakeTorque));

        body.velocity = new Vector3(5f, 0f, 5f);
        Host.PressKey(KeyCode.Escape);
        Host.Frame();
        // Escape stops the kart dead and puts it 3 above its current waypoint.
        Assert.Equal(Vector3.zero, body.velocity);
        World.Near(World.Waypoint(player.CurrentWaypointId).position + new Vector3(0f, 3f, 0f), player.transform.position);
    }

    [Fact]
    public void OnAndroidTiltSteersAndThePedalsDriveAndStop()
    {
        World.Play("TerrainTest", RuntimePlatform.Android);
        KartController player = World.Player;
        Rigidbody body = player.GetComponent<Rigidbody>();
        WheelCollider[] wheels = player.GetComponentsInChildren<WheelCollider>();

        Host.tilt = new Vector3(0.2f, 0f, 0f);
        player.SetGas();
        // 25 frames let the tilt-driven steering settle at 10 degrees, checked to 4 decimals.
        World.Frames(25);
        Assert.Equal(10f, wheels[0].steerAngle, 4);
        Assert.True(body.velocity.magnitude > 1f);

        player.ReleaseGas();
        player.SetBrake();
        World.Frames(50);
        // The step sets velocity to zero as soon as the stop for one step reaches the speed. That
        // is why an exact 0 can be asserted after 50 frames.
        Assert.Equal(0f, body.velocity.magnitude);
        player.ReleaseBrake();
        Host.Frame();
        // One frame after the brake is released, the rear wheels' brake torque is back to 0.
        Assert.Equal(0f, wheels[2].brakeTorque);
    }

    [Fact]
    public void AiSteersTowardItsWaypointHoldsItsSpeedLimitAndResetsWhenStalled()
    {
        World.Play("TerrainTest");
        KartController[] karts = GameObject.FindGameObjectsWithTag("Kart").Select(kart => kart.GetComponent<KartController>()).ToArray();
        KartController ai = karts[0], stalled = karts[1];
        // A mass of 1e9 makes push / mass almost nothing, so this kart cannot move and stalls.
        stalled.GetComponent<Rigidbody>().mass = 1e9f;
        Vector3 start = stalled.transform.position;

        // Heads the kart the given degrees off its waypoint at the given speed for a frame.
        Vector3 toTarget = ai.Waypoints.GetAsVector3(ai.CurrentWaypointId) - ai.transform.position;
        void Drive(float offTarget, float speed)
        {
            // toTarget was taken once before any Drive. So every call aims relative to the kart's
            // starting position, and a positive angle turns the heading clockwise seen from above.
            ai.transform.rotation = Quaternion.LookRotation(Quaternion.AngleAxis(offTarget, Vector3.up) * toTarget, Vector3.up);
            ai.GetComponent<Rigidbody>().velocity = ai.transform.forward * speed;
            Host.Frame();
        }

        // On this loop the speed limit is 20 + 20 sin(pi / 8), about 27.7, halved by sharp steering.
        Drive(0f, 25f);
        // 25 is under the limit of about 27.7, so the AI holds full gas, 50, and no brake.
        Assert.Equal((50f, 0f), (ai.GasPedal, ai.BrakePedal));

        // Turning the heading 60 degrees to the left puts the waypoint on the right, so the AI
        // steers positive. At 15 it is over the halved limit of about 13.9 and brakes.
        Drive(-60f, 15f);
        Assert.True(ai.SteerAngle > 0.25f);
        Assert.Equal((0f, 0.1f), (ai.GasPedal, ai.BrakePedal));

        // The waypoint is now on the left, so the steering goes negative. At 60 the kart is over
        // the limit even without the halving.
        Drive(60f, 60f);
        Assert.True(ai.SteerAngle < 0f);
        Assert.Equal((0f, 0.1f), (ai.GasPedal, ai.BrakePedal));

        // The Time.time bound ends the loop at 10 s if the reset never comes. The asserted range
        // then fails instead of the test hanging.
        while (Vector3.Distance(start, stalled.transform.position) < 1f && Time.time < 10f) { Host.Frame(); }
        Assert.InRange(Time.time, 5f, 5.1f);
        World.Near(World.Waypoint(stalled.CurrentWaypointId).position + new Vector3(0f, 3f, 0f), stalled.transform.position);

        // Dropping onto the track moves it, which restarts the two second stall timer.
        Vector3 reset = stalled.transform.position;
        while (Vector3.Distance(reset, stalled.transform.position) < 10f && Time.time < 10f) { Host.Frame(); }
        Assert.InRange(Time.time, 7.5f, 7.7f);
    }

    [Fact]
    public void GravelSetsInGravelSpinsOnSidewaysSlipAndSmokesOnlyAboveTenMetresASecond()
    {
        World.Play("TerrainTest");
        KartController player = World.Player;
        Rigidbody body = player.GetComponent<Rigidbody>();
        ParticleSystem smoke = player.GetComponentsInChildren<ParticleSystem>().Single(item => item.name == "GravelSmoke");

        player.transform.position = new Vector3(0f, 10.5f, -95f);
        // GetGroundHit takes the sideways slip as the velocity's dot product with the body's
        // right. This sets it to 5, which is slow enough to give a spin without smoke.
        body.velocity = player.transform.right * 5f;
        Host.Frame();
        Assert.Equal((true, true, false), (player.InGravel, player.Spinning, smoke.enableEmission));

        // Going forward at 15 sets the sideways slip to 0 and the speed above 10, so the kart
        // smokes without spinning.
        body.velocity = player.transform.forward * 15f;
        Host.Frame();
        Assert.Equal((true, false, true), (player.InGravel, player.Spinning, smoke.enableEmission));

        player.transform.position = new Vector3(100f, 10.5f, 0f);
        Host.Frame();
        Assert.Equal((false, false), (player.InGravel, smoke.enableEmission));
    }

    [Fact]
    public void WaterSplashesOnceLiftsAndDragsTheKartUntilItIsOut()
    {
        World.Play("TerrainTest");
        KartController player = World.Player;
        Rigidbody body = player.GetComponent<Rigidbody>();

        player.transform.position = new Vector3(200f, 5f, 0f);
        World.Frames(20);
        Assert.True(player.InWater);
        // After 20 frames in the water the splash holds exactly 15000 particles.
        Assert.Equal(15000, GameObject.Find("Splash").GetComponent<ParticleSystem>().particleCount);
        Assert.Equal((0.5f, 10f), (body.drag, body.maxAngularVelocity));
        // The kart is drifting upward, so the water lifts it rather than letting it sink.
        Assert.True(body.velocity.y > 0f);

        player.transform.position = new Vector3(200f, 9f, 0f);
        World.Frames(2);
        Assert.False(player.InWater);
        // Two frames after leaving the water, drag and angular velocity limit are back to their
        // dry values.
        Assert.Equal((0.01f, 1000f), (body.drag, body.maxAngularVelocity));
    }

    [Fact]
    public void CrashFromTenMetresASecondPlaysTheCrashSoundOnce()
    {
        World.Play("TerrainTest");
        KartController player = World.Player;
        AudioSource crash = player.GetComponents<AudioSource>().Single(source => source.clip == player.GetComponent<KartAudio>().CrashClip);

        player.gameObject.SendMessage("OnCollisionEnter", new Collision { relativeVelocity = new Vector3(0f, 0f, 9.9f) });
        // The crash threshold is a relative speed of 10, inclusive: 9.9 does not set Crash.
        Assert.False(player.Crash);
        player.gameObject.SendMessage("OnCollisionEnter", new Collision { relativeVelocity = new Vector3(0f, 0f, 10f) });
        Assert.True(player.Crash);
        // The sound starts on the next frame, not inside OnCollisionEnter, and that frame also
        // clears the flag.
        Assert.False(crash.isPlaying);

        Host.Frame();
        Assert.True(crash.isPlaying);
        Assert.False(player.Crash);
    }

    [Fact]
    public void CameraChasesWaitsWhileTheKartIsUpsideDownAndChasesAgainAfterASecondAndAHalf()
    {
        World.Play("TerrainTest");
        KartController player = World.Player;
        Transform camera = Camera.main.transform;
        World.Frames(100);
        // Settled 4 behind and 3 above the kart at rest, looking at a point 1 ahead of it.
        World.Near(player.transform.position - player.transform.forward * 4f + new Vector3(0f, 3f, 0f), camera.position);
        World.Near((player.transform.position + player.transform.forward - camera.position).normalized, camera.forward);

        // Rolling 180 degrees about the kart's forward axis turns it upside down. The 20 move
        // gives the camera a reason to follow if it did not wait.
        Quaternion flip = Quaternion.AngleAxis(180f, player.transform.forward);
        player.transform.rotation = flip * player.transform.rotation;
        player.transform.position += new Vector3(0f, 0f, 20f);
        World.Frames(2);
        Vector3 waiting = camera.position;
        World.Frames(30);
        Assert.Equal(waiting, camera.position);

        player.transform.rotation = flip * player.transform.rotation;
        Rigidbody body = player.GetComponent<Rigidbody>();
        // The kart is upright again, but spinning at 11 about the vertical still keeps the camera
        // waiting.
        body.angularVelocity = new Vector3(0f, 11f, 0f);
        World.Frames(100);
        Assert.Equal(waiting, camera.position);
        body.angularVelocity = Vector3.zero;
        World.Frames(70);
        Assert.Equal(waiting, camera.position);
        // The chase resumes between 70 and 80 frames after the spin stops.
        World.Frames(10);
        Assert.NotEqual(waiting, camera.position);

        player.transform.position = new Vector3(200f, 2f, 0f);
        World.Frames(50);
        // With the kart low at the water spot (200, 2, 0), the camera settles at a height of
        // exactly 10.
        Assert.Equal(10f, camera.position.y);
    }

    [Fact]
    public void EngineSoundFollowsTheCameraRangeTheRevsAndTheSpin()
    {
        World.Play("TerrainTest");
        KartController player = World.Player;
        KartAudio audio = player.GetComponent<KartAudio>();
        AudioSource Source(AudioClip clip) => player.GetComponents<AudioSource>().Single(source => source.clip == clip);
        Assert.Equal(1f + 5f * player.Revs, Source(audio.EngineClip).pitch, 4);
        Assert.False(Source(audio.ScreechClip).isPlaying);

        player.GetComponent<Rigidbody>().velocity = player.transform.forward * 40f;
        Host.Frame();
        Assert.True(player.Revs > 1f);
        // At revs above 1 the pitch stops at 1 + 5 * 1 = 6.
        Assert.Equal(6f, Source(audio.EngineClip).pitch);

        // This is the same gravel spot and sideways speed that the gravel test shows to spin the
        // kart.
        player.transform.position = new Vector3(0f, 10.5f, -95f);
        player.GetComponent<Rigidbody>().velocity = player.transform.right * 5f;
        Host.Frame();
        Assert.True(player.Spinning && Source(audio.ScreechClip).isPlaying);

        Camera.main.transform.position = new Vector3(20000f, 20f, 0f);
        Host.Frame();
        // Far from the camera the kart drops all its audio sources, and back in range it has three
        // again.
        Assert.Empty(player.GetComponents<AudioSource>());
        Camera.main.transform.position = player.transform.position;
        Host.Frame();
        Assert.Equal(3, player.GetComponents<AudioSource>().Length);
    }

    [Fact]
    public void DriverPoseFollowsTheSteeringAndSpaceRestartsTheCrash()
    {
        World.Play("TerrainTest");
        Animation driver = World.Player.GetComponentInChildren<Animation>();

        Host.SetAxis("Horizontal", 0.4f);
        Host.Frame();
        // A steer of 0.4 to the right sets SteerRight's time to 0.4 and leaves SteerLeft at 0, and
        // the reverse for the left.
        Assert.Equal((0f, 0.4f), (driver["SteerLeft"].time, driver["SteerRight"].time));
        Host.SetAxis("Horizontal", -0.4f);
        Host.Frame();
        Assert.Equal((0.4f, 0f), (driver["SteerLeft"].time, driver["SteerRight"].time));

        driver["Crash"].time = 0.7f;
        Host.PressKey(KeyCode.Space);
        Host.Frame();
        // Space sets the crash animation back to its start.
        Assert.Equal(0f, driver["Crash"].time);
    }

    [Fact]
    public void AntiRollBarPushesGroundedWheelsOppositeWaysAndSparesAnAirborneOne()
    {
        World.Play("TerrainTest");
        Rigidbody body = World.Player.GetComponent<Rigidbody>();
        AntiRollBar front = World.Player.GetComponent<AntiRollBar>();
        float before = body.velocity.y;

        front.WheelL.transform.localPosition += new Vector3(0f, -0.1f, 0f);
        front.FixedUpdate();
        // AddForceAtPosition changes only velocity. Equal and opposite pushes on two grounded
        // wheels therefore leave velocity.y unchanged to 5 decimals.
        Assert.Equal(before, body.velocity.y, 5);

        // Raising the left wheel by a further 1 takes it beyond radius + suspensionDistance of the
        // ground. Only the other wheel's upward push remains, so the body gains upward speed.
        front.WheelL.transform.localPosition += new Vector3(0f, 1f, 0f);
        front.FixedUpdate();
        Assert.True(body.velocity.y > before);
    }

    [Fact]
    public void QuitButtonEndsTheGame()
    {
        World.Play("TerrainTest");
        World.Player.QuitGame();
        // Host.HasQuit records the quit request, so the test can observe it without ending the
        // run.
        Assert.True(Host.HasQuit);
    }
}
