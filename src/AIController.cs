/*
 * Drives a non-player kart by writing steering, gas and brake values into the parent
 * KartController each time Process is called. Steering aims at the current waypoint, and the
 * target speed comes from the curve value at the next waypoint. If the kart stops making progress,
 * it is reset. Start must run before Process, because it caches the controller and rigidbody that
 * Process uses.
 */
using UnityEngine;

public class AIController : MonoBehaviour {

    KartController KartController;

    Rigidbody KartRB;

    float StallTime;

    Vector3 LastPosition;

	// Use this for initialization
	void Start () {
        KartController = gameObject.GetComponentInParent(typeof(KartController)) as KartController;
        KartRB = KartController.GetComponent<Rigidbody>();
        LastPosition = KartRB.transform.position;
        // The first stall deadline gives 5 seconds of grace after spawning; every later deadline
        // allows 2 seconds.
        StallTime = Time.time + 5f;
	}

    public void Process()
    {
        float Steer = GetSteering();

        KartController.SteerAngle = Steer;

        float UpcomingCurve = KartController.Waypoints.GetCurve(KartController.CurrentWaypointId + 1, 1);

        // The base limit of 20 is scaled by the sine of the curve value. A value of 0 gives 20 and
        // π/2 gives 40. Negative values lower it, down to the floor of 10 set below.
        float SpeedLimit = 20f + 20f * Mathf.Sin(UpcomingCurve);

        // Steering harder than 0.25 halves the limit, for example from 40 to 20, before the floor
        // is applied.
        if (Mathf.Abs(Steer) > 0.25f)
        {
            SpeedLimit /= 2f;
        }

        if (SpeedLimit < 10f) { SpeedLimit = 10f; }

        // This is a simple on/off control: gas 50 while below the limit, and a light brake at or
        // above it.
        if(KartRB.velocity.magnitude < SpeedLimit)
        {
            KartController.GasPedal = 50f;
            KartController.BrakePedal = 0f;
        }
        else
        {
            KartController.GasPedal = 0f;
            KartController.BrakePedal = 0.1f;
        }

        // The kart must move at least 0.75 units from the stored position before StallTime passes,
        // or ResetMe is called. Each time it moves that far, both the position and the deadline
        // are renewed.
        Vector3 Traveltest = LastPosition - KartRB.transform.position;

        if (Traveltest.magnitude < 0.75f)
        {
            if (Time.time > StallTime)
            {
                KartController.ResetMe();
            }
        }
        else
        {
            LastPosition = KartRB.transform.position;
            StallTime = Time.time + 2f;
        }
    }

    public float GetSteering()
    {
        Vector3 TargetPosition = KartController.Waypoints.GetAsVector3(KartController.CurrentWaypointId);

        Vector3 VehiclePosition = KartRB.transform.position;
        Vector3 VehicleForward = KartRB.transform.forward;

        // Both angles are taken as kart-minus-point, so the reversal is shared and cancels in the
        // difference used below.
        float TargetAngle = Mathf.Atan2(VehiclePosition.z - TargetPosition.z, VehiclePosition.x - TargetPosition.x);

        float CurrentAngle = Mathf.Atan2(VehiclePosition.z - (VehiclePosition.z + VehicleForward.z), VehiclePosition.x - (VehiclePosition.x + VehicleForward.x));

        // The result lies in -1..1. It is 0 when facing the waypoint and largest at 90 degrees
        // off. It is also 0 when facing directly away.
        return Mathf.Sin(CurrentAngle - TargetAngle);
    }

}
