/*
 * Counters body roll on one axle. Each physics step it compares how far the left and right
 * suspensions are extended. It then pushes the two wheel positions on RB in opposite directions by
 * that difference times AntiRoll.
 */
using UnityEngine;

public class AntiRollBar : MonoBehaviour
{
	
	public WheelCollider WheelL;
	public WheelCollider WheelR;
	public float AntiRoll;
	public Rigidbody RB;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	public void FixedUpdate ()
	{
        WheelHit hit;
		// A wheel with no ground hit keeps travel 1, which is treated as a fully extended
		// suspension.
		float travelL = 1f;
		float travelR = 1f;

		var groundedL = WheelL.GetGroundHit(out hit);
		if (groundedL == true)
        {
            travelL = (-WheelL.transform.InverseTransformPoint(hit.point).y - WheelL.radius) / WheelL.suspensionDistance;
        }

		var groundedR = WheelR.GetGroundHit(out hit);
		if (groundedR == true)
        {
            travelR = (-WheelR.transform.InverseTransformPoint(hit.point).y - WheelR.radius) / WheelR.suspensionDistance;
        }

		// Example: left 0.3, right 0.7 and AntiRoll 1000 give -400. The more compressed left wheel
		// is pushed up by 400, and the right wheel is pushed down by 400.
		var antiRollForce = (travelL - travelR) * AntiRoll;

		if (groundedL == true)
			RB.AddForceAtPosition(WheelL.transform.up * -antiRollForce, 
							  WheelL.transform.position); 
		if (groundedR == true)
			RB.AddForceAtPosition(WheelR.transform.up * antiRollForce, 
							  WheelR.transform.position); 
	}
}
