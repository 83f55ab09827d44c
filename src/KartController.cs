/*
 * Simulates one vehicle on WheelColliders. For the PlayerKart, each frame reads keyboard/axis
 * input, or the accelerometer on Android. For other karts, an AIController fills the pedal and
 * steer fields. These become front steer angles, brake torque on every wheel, and motor torque on
 * wheels from index 2. The averaged driven-wheel engine rpm becomes Revs, which feeds
 * TransmissionController.ShiftGears and KartAudio. Ground hits set InGravel and Spinning, a height
 * below 8 triggers a splash, and FixedUpdate adds buoyancy and drag while InWater. Init must run
 * before Update.
 */
using UnityEngine;

public class KartController : MonoBehaviour {

    /// <summary>
    /// The three arrays are parallel, with one index per wheel. Indices 0 and 1 steer, and indices
    /// 2 and up are driven.
    /// </summary>
    [SerializeField] private WheelCollider[] WheelColliders = new WheelCollider[4];
    [SerializeField] private GameObject[] WheelMeshes = new GameObject[4];
    [SerializeField] private GameObject[] AxleMeshes = new GameObject[4];

    Rigidbody KartRB;
    TransmissionController Transmission;
    AIController AIDriver;
    public WaypointController Waypoints;

    //Misc
    public bool InWater = false;
    /// <summary>
    /// Revs is engine rpm divided by 750. It is read by KartAudio for pitch and passed to the
    /// transmission.
    /// </summary>
    public float Revs = 0f;
    public bool Spinning = false;
    /// <summary>
    /// Crash is set by OnCollisionEnter and cleared by KartAudio after playing the sound.
    /// </summary>
    public bool Crash = false;
    public bool InGravel = false;

    //Driving
    public float SteerAngle;
    public float GasPedal;
    public float BrakePedal;
    float GearFactor = 0f;
    int GearNum = 0;
    /// <summary>
    /// Holds the summed driven-wheel engine rpm divided by 2, written at the end of
    /// SetTiresSteerTorque.
    /// </summary>
    float EngineRpms;
    /// <summary>
    /// Nitro multiplies both the rpm estimate and the motor torque. Every branch of Update sets it
    /// to 1.
    /// </summary>
    float Nitro = 0f;

    //Bouyancy
    Vector3 CenterOfBuoyancy;

    // Other players
    RuntimePlatform PlayerPlatform;

    //Particle Effect
    ParticleSystem GravelSmoke;
    ParticleSystem Splash;

    /// <summary>
    /// Read by AIController to choose its steering target and the curve ahead.
    /// </summary>
    public int CurrentWaypointId { get; private set; }

    /// <summary>
    /// The player's non-Android path passes input axes directly, so these pedal values reach the
    /// wheels only on Android or for AI karts.
    /// </summary>
    public void SetGas()
    {
        GasPedal = 100f;
    }

    public void ReleaseGas()
    {
        GasPedal = 0f;
    }

    public void SetBrake()
    {
        // BrakePedal 1000 becomes 1,500,000 torque before the per-wheel cap, which limits it to
        // the rigidbody mass.
        BrakePedal = 1000f;
    }

    public void ReleaseBrake()
    {
        BrakePedal = 0f;
    }

    public void ResetMe()
    {
        //Reset Player Kart Position
        if (Waypoints)
        {
            // The kart is moved to the next waypoint, 3 units above its position and with its
            // rotation.
            CurrentWaypointId = Waypoints.GetNextId(transform.position, CurrentWaypointId);

            Transform NewPosition = Waypoints.GetPositionAndNormal(CurrentWaypointId);

            KartRB.transform.position = NewPosition.position + new Vector3(0f, 3f, 0f);
            KartRB.transform.rotation = NewPosition.rotation;
        }

        //Reset Velocity
        KartRB.velocity = Vector3.zero;
        KartRB.angularVelocity = Vector3.zero;
        KartRB.maxAngularVelocity = 1000f;

        //Reset Wheels
        for (int i = 0; i < WheelColliders.Length; i++)
        {
            // Motor torque and the angular velocity of each wheel's attached rigidbody are zeroed,
            // so the kart restarts from rest.
            WheelColliders[i].motorTorque = 0f;
            Rigidbody AttachedRB = WheelColliders[i].attachedRigidbody;
            AttachedRB.maxAngularVelocity = 1000f;
            AttachedRB.angularVelocity = Vector3.zero;
        }

        //Reset Controls
        GasPedal = 0f;

        //Reset Misc
        InWater = false;
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    /// <summary>
    /// Caches components and finds the scene's particle effects. It adds a WaypointController when
    /// a Waypoints-tagged object exists and, for non-player karts, picks up the AIController. It
    /// then lowers and shifts the centre of mass and selects the nearest waypoint. The wheel loop
    /// expects at least 4 wheel colliders, and a GameObject named Splash must exist.
    /// </summary>
    public void Init()
    {
        print("Vehicle Added");

        PlayerPlatform = Application.platform;

        KartRB = GetComponent<Rigidbody>();
        Transmission = GetComponent<TransmissionController>();

        ParticleSystem [] ParticleEmitters = GetComponentsInChildren<ParticleSystem>();

        foreach(ParticleSystem Item in ParticleEmitters)
        {
            if(Item.name == "GravelSmoke")
            {
                GravelSmoke = Item;
            }
        }

        GameObject SplashGO = GameObject.Find("Splash");
        Splash = SplashGO.GetComponent<ParticleSystem>();
        
        if(GameObject.FindGameObjectWithTag("Waypoints"))
        {
            print("Waypoints found.");
            // The WaypointController is added to this kart itself; the tagged object is only used
            // as a presence check.
            Waypoints = gameObject.AddComponent<WaypointController>();
        }

        // A kart counts as AI only if it is not tagged PlayerKart and has waypoints. Otherwise
        // AIDriver stays null, and Update skips Process.
        if((gameObject.tag != "PlayerKart") && Waypoints)
        {
            print("This is an AI Driver.");
            AIDriver = GetComponent<AIController>();
        }

        KartRB.centerOfMass += new Vector3(0f, -0.2f, 0.3f);//Lever: Handles center of mass
        CenterOfBuoyancy = new Vector3(0f, 0.1f, -0.1f);//Lever: Handles buoyancy

        for(int i=0; i<4; i++)
        {
            Rigidbody AttachedRB = WheelColliders[i].attachedRigidbody;
            AttachedRB.maxAngularVelocity = 1000f;

            //The higher this value, the more likely the cars will flip over.
            WheelColliders[i].forceAppPointDistance = KartRB.centerOfMass.y - 0.05f;
        }

        if(Waypoints)
        {
            CurrentWaypointId = Waypoints.GetClosestId(KartRB.transform.position);
        }
    }

	void Start() {

        Init();

	}
		
	/// <summary>
	/// Each frame: advance the waypoint, gather inputs and drive the wheels, derive Revs and shift
	/// gears, update the gravel and water state.
	/// </summary>
	void Update(){
        
        
        ///////////////////////////////////////////////////////
        ///////////////////////Controls////////////////////////
        ///////////////////////////////////////////////////////
        if(gameObject.tag == "PlayerKart")
        {
            if (Waypoints)
            {
                CurrentWaypointId = Waypoints.GetNextId(transform.position, CurrentWaypointId);
            }

            //Mobile Inputs
            if (PlayerPlatform == RuntimePlatform.Android)
            {
                Nitro = 1f;

                // Accelerometer x is doubled. A tilt of 0.25 gives steer 0.5, which is 12.5
                // degrees at the front wheels.
                float Steer = Input.acceleration.x * 2f;

                SetTiresSteerTorque( GasPedal, BrakePedal, Steer ); 
            }
            //Non-Mobile Inputs
            else
            {
                float Steer = Input.GetAxis("Horizontal");
                float Acceleration = Input.GetAxis("Fire1");//This is used by both mobile (Right Touch Pad) and Non-Mobile (Left Ctrl)
                float Brake = Input.GetAxis("Jump");//Keyboard only
                bool ResetCar = Input.GetKeyDown(KeyCode.Escape);
                Nitro = 1f;

                if(ResetCar)
                {
                    ResetMe();
                }

                // Fire1 is scaled to 0..100 throttle. Jump is passed as the brake, where 1 means
                // 1500 torque before the speed divisor.
                SetTiresSteerTorque( Mathf.Clamp(Acceleration * 100f, 0f, 100f), Brake, Steer ); 
            }
        }
        else
        {
            if (Waypoints)
            {
                CurrentWaypointId = Waypoints.GetNextId(transform.position, CurrentWaypointId);
            }

            Nitro = 1f;

            if (AIDriver)
            {
                AIDriver.Process();
            }

            // AI karts use the SteerAngle, GasPedal and BrakePedal that Process just wrote.
            SetTiresSteerTorque( GasPedal, BrakePedal, SteerAngle ); 
        }

        // Example: 3000 engine rpm gives Revs 4.
        Revs = Mathf.Abs(EngineRpms) / 750f;

		Transmission.ShiftGears(Revs);

        CheckTiresCollision();

        //Setting up Particle Effect
        if (InGravel)
        {
            // Gravel smoke shows only when the kart is on gravel and moving faster than 10
            // units/s.
            if(KartRB.velocity.magnitude > 10f)
            {
                GravelSmoke.enableEmission = true;
            }
            else
            {
                GravelSmoke.enableEmission = false;
            }
        }
        else
        {
            GravelSmoke.enableEmission = false;
        }

        // Vehicles tagged ShowroomStaticVehicle skip the water check entirely.
        if(gameObject.tag == "ShowroomStaticVehicle")
        {
        }
        else
        {
            if(KartRB.transform.position.y < 8f)
            {
                // The splash fires only on the first frame below height 8; InWater keeps it from
                // repeating. FixedUpdate uses the same waterline.
                if(InWater == false)
                {
                    Splash.transform.position = new Vector3(transform.position.x, 8f, transform.position.z);
                    Splash.Emit(15000);
                }

                InWater = true;
            }
            else
            {
                InWater = false;
            }
        }
    }

    void FixedUpdate()
    {
        float WaterLine = 8f;

        if (InWater)
        {
            // Lift is the kart's weight times its depth below 8, capped at 1.125. Half a unit deep
            // gives half the weight; 1.125 or deeper gives more than the weight, so the kart
            // rises.
            float ForceAmount = Mathf.Abs(KartRB.transform.position.y - WaterLine);
            if (ForceAmount > 1.125f) { ForceAmount = 1.125f; }

            // CenterOfBuoyancy is added in world axes, not rotated with the kart.
            KartRB.AddForceAtPosition(new Vector3(0f, -Physics.gravity.y, 0f) * KartRB.mass * ForceAmount,
                                        KartRB.transform.position + CenterOfBuoyancy);
            
            KartRB.maxAngularVelocity = 10f;
            KartRB.drag = 0.5f;
            KartRB.angularDrag = 0.075f;
            // This applies extra damping of 0.3% of spin per physics step while in water.
            KartRB.angularVelocity *= 0.997f;
        }
        else
        {
            KartRB.maxAngularVelocity = 1000f;
            KartRB.drag = 0.01f;
            KartRB.angularDrag = 0.025f;
        }
    }

    /// <summary>
    /// Sets the front two wheels' steer angle to Steer*25 degrees. It applies speed-scaled brake
    /// torque to every wheel and moves the wheel and axle meshes to each collider pose. Wheels from
    /// index 2 get motor torque from a TorqueCurve entry chosen by an rpm band. The method returns
    /// early on an empty wheel array.
    /// </summary>
    void SetTiresSteerTorque(float Throttle, float Brake, float Steer)
    {
        if (WheelColliders.Length == 0) { return; }

        float EngineFactor = Transmission.GearRatio[Transmission.Gear] * Transmission.DifferentialRatio * Transmission.Efficiency;
        float QuickConv = Transmission.GearRatio[Transmission.Gear] * Transmission.DifferentialRatio * 9.549296f;

        float Rpms;
        float TotalEngineRpms = 0f;

        //Braking forces reduced, for highway speeds
        float BrakeTorqueAmount = Brake * 1500f;
        // Braking weakens only above 100 units/s. At 200 units/s the divisor is 2, so brake torque
        // halves.
        float Denom = Mathf.Abs(KartRB.velocity.magnitude / 100f);
        if (Denom < 1f) { Denom = 1f; }

        WheelColliders[0].steerAngle = Steer * 25f;
        WheelColliders[1].steerAngle = Steer * 25f;

        for(int i = 0; i < WheelColliders.Length; i++)
        {
            // Example: Brake 1 at low speed gives 1500/1/8 = 187.5 per wheel.
            float BrakeAmount = BrakeTorqueAmount / Denom / 8f;
            if (BrakeAmount > KartRB.mass) { BrakeAmount = KartRB.mass; }

            WheelColliders[i].brakeTorque = BrakeAmount;

            //Are the wheels slipping?
            WheelHit CarTire;
            WheelColliders[i].GetGroundHit(out CarTire);

            Vector3 Position;
            Quaternion Quat;
            WheelColliders[i].GetWorldPose(out Position, out Quat);
            WheelMeshes[i].transform.position = Position;
            WheelMeshes[i].transform.rotation = Quat;
            AxleMeshes[i].transform.LookAt(WheelMeshes[i].transform);

            //Mark if Tire is Dislodged
            if(CarTire.force > 5000f)
            {
                BreakTire(i);
            }
        }

        for (int i = 2; i < WheelColliders.Length; i++)
        {
            Rpms = WheelColliders[i].rpm;

            // A stationary wheel is counted as 100 rpm for the estimate.
            if (Rpms == 0)
            {
                Rpms = 100f;
            }

            float EngineRpms = Rpms / 50f * QuickConv;
            int GearNum = 0;

            EngineRpms *= Nitro;

            // The bands map to TorqueCurve indices: above 999 gives 1, 3000 gives 2, 5000 gives 3,
            // 8000 or more gives 4, and anything lower, including reverse, gives 0. TorqueCurve
            // therefore needs at least 5 entries.
            if ((EngineRpms > 999f) && (EngineRpms < 3000f))
            {
                GearNum = 1;
            }
            else if ((EngineRpms >= 3000f) && (EngineRpms < 5000f))
            {
                GearNum = 2;
            }
            else if ((EngineRpms >= 5000f) && (EngineRpms < 8000f))
            {
                GearNum = 3;
            }

            else if (EngineRpms >= 8000f)
            {
                GearNum = 4;
            }

            // Throttle is a percentage of the curve value: 100 gives the full entry and 50 gives
            // half.
            float DividedTorque = Throttle * Transmission.TorqueCurve[GearNum] / 100f;
            float WheelTorque = DividedTorque * EngineFactor;

            //Apply forces to wheels
            WheelColliders[i].motorTorque = WheelTorque * Nitro;

            TotalEngineRpms += EngineRpms;
        }

        // Dividing by 2 averages the two driven wheels of a four-wheel kart; with more wheels it
        // is the sum over 2.
        EngineRpms = TotalEngineRpms / 2f;
    }

    void BreakTire(int Index)
    {
        WheelCollider[] NewWheelColliders = new WheelCollider[WheelColliders.Length];
        GameObject[] NewWheelMeshes = new GameObject[WheelColliders.Length];
        GameObject[] NewAxleMeshes = new GameObject[WheelColliders.Length];

        for(int i = 0; i < WheelColliders.Length; i++)
        {
            NewWheelColliders[i] = WheelColliders[i];
            NewWheelMeshes[i] = WheelMeshes[i];
            NewAxleMeshes[i] = AxleMeshes[i];
        }
    }

    /// <summary>
    /// Both flags are cleared, then set again from this frame's wheel contacts. Gravel means
    /// texture index 1 on a collider tagged Terrain.
    /// </summary>
    void CheckTiresCollision()
    {
        InGravel = false;

        Spinning = false;

        for(int i = 0; i < WheelColliders.Length; i++)
        {
            WheelHit CarTire;
            WheelColliders[i].GetGroundHit(out CarTire);

            int TerrainTexture = -1;

            if (CarTire.collider)
            {
                if(CarTire.collider.tag == "Terrain")
                {
                    TerrainTexture = TerrainSurface.GetMainTexture(CarTire.point);
                }
            }

            if(TerrainTexture == 1)
            {
                InGravel = true;

                //Find how much you are spinning.
                if (Mathf.Abs(CarTire.forwardSlip) >= 0.3)
                {
                    Spinning = true;
                }

                if (Mathf.Abs(CarTire.sidewaysSlip) >= 0.3)
                {
                    Spinning = true;
                }
            }
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        // Only impacts with a relative speed of at least 10 raise the crash sound flag.
        if(collision.relativeVelocity.magnitude >= 10f)
        {
            Crash = true;
        }
    }

    void OnCollisionStay(Collision collisionInfo)
    {
        foreach(ContactPoint contact in collisionInfo.contacts)
        {
            if (contact.otherCollider.tag == "Terrain")
            {
                int TerrainTexture = TerrainSurface.GetMainTexture(contact.point);

                switch (TerrainTexture)
                {
                    //Dirt Track
                    case 0:
                        {

                            break;
                        }
                    //Gravel Pit - Slippery
                    case 1:
                        {
                            
                            break;
                        }
                    //Outskirts
                    case 2:
                        {
                           
                            break;
                        }
                    default:
                        break;
                }
            }
        }
    }
}
