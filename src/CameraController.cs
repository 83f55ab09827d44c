/*
 * Follows the kart tagged PlayerKart using a small state machine over ViewModes. Chase eases
 * toward a point 4 units behind and 3 above the kart, and looks ahead of it. When the kart flips
 * or spins fast, Wait holds the last chase position and looks straight at the kart. Chase resumes
 * once the kart has been upright and calm for 1.5 seconds in a row. Bird has no behaviour here,
 * and nothing runs if no PlayerKart existed at Start.
 */
using UnityEngine;

public class CameraController : MonoBehaviour {

    private enum ViewModes
    {
        Chase,
        Wait,
        Bird
    }

    private GameObject PlayerCar;
    private Rigidbody PlayerCarRB;
    private Vector3 LookVec;
    private Vector3 LastPosition;

    private ViewModes ViewMode;

    private float WaitTime;

    private float ChaseSpeed;

	// Use this for initialization
	void Start () {
        PlayerCar = GameObject.FindGameObjectWithTag("PlayerKart");
        if (PlayerCar)
        {
            PlayerCarRB = PlayerCar.GetComponent<Rigidbody>();
            ViewMode = ViewModes.Chase;
        }
    }

    void FixedUpdate()
    {
        if (PlayerCar)
        {
            // ChaseSpeed is a slow running average of kart speed, closing 1/500 of the gap each
            // step. For example, going from 1 toward 31, it rises by 0.06.
            ChaseSpeed += (PlayerCarRB.velocity.magnitude - ChaseSpeed) / 500f;

            if (ChaseSpeed < 1f) { ChaseSpeed = 1f; }

            Vector3 BackOfPlayerCar = -PlayerCarRB.transform.forward;

            Vector3 TargetPosition = PlayerCarRB.transform.position + BackOfPlayerCar * 4f;
            TargetPosition.y += 3f;

            switch (ViewMode)
            {
                case ViewModes.Chase:

                    LastPosition = transform.position;

                    // Each step covers Time.deltaTime*5 of the remaining distance, which is an
                    // exponential ease. With a 0.02 step, that is 10%.
                    transform.position += (TargetPosition - transform.position) * (Time.deltaTime * 5f);

                    // Camera height is floored at 10 in both modes.
                    if (transform.position.y < 10f)
                    {
                        transform.position = new Vector3(transform.position.x, 10f, transform.position.z);
                    }

                    // The look point sits ChaseSpeed units ahead of the kart, so sustained higher
                    // speed aims the view further forward.
                    LookVec = PlayerCarRB.transform.position - BackOfPlayerCar * ChaseSpeed;

                    transform.LookAt(LookVec);

                    // Being upside down or spinning above 10 rad/s switches to Wait. Otherwise
                    // WaitTime keeps being pushed 1.5 seconds ahead.
                    if (PlayerCarRB.transform.up.y < 0f ||
                         PlayerCarRB.angularVelocity.magnitude > 10f)
                    {
                        ViewMode = ViewModes.Wait;
                    }
                    else
                    {
                        WaitTime = Time.time + 1.5f;
                    }

                    break;
                case ViewModes.Wait:
                    // LastPosition is not refreshed in Wait, so the camera stays where chasing
                    // last left it.
                    transform.position = LastPosition;

                    if (transform.position.y < 10f)
                    {
                        transform.position = new Vector3(transform.position.x, 10f, transform.position.z);
                    }

                    LookVec = PlayerCarRB.transform.position;

                    transform.LookAt(LookVec);

                    // Any step where the kart is still flipped or spinning restarts the 1.5 second
                    // timer.
                    if (PlayerCarRB.transform.up.y > 0f &&
                         PlayerCarRB.angularVelocity.magnitude < 10f)
                    {
                        if (Time.time > WaitTime)
                        {
                            ViewMode = ViewModes.Chase;
                        }
                    }
                    else
                    {
                        WaitTime = Time.time + 1.5f;
                    }
                    break;
                default:
                    break;
            }
        }
    }
 
}
