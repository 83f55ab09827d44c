/*
 * Poses a driver from the Horizontal input axis. It sets the SteerLeft and SteerRight clip times
 * to how far the stick is pushed, then blends them. Pressing Space replays Crash from its start.
 * All three clips must exist on the Animation component.
 */
using UnityEngine;

public class DriverAnimationController : MonoBehaviour {

	private Animation anim;
	
	private AnimationState TurnLeft;
	private AnimationState TurnRight;
	private AnimationState Crash;

	void Start ()
	{
		anim = GetComponent<Animation>();
		
		// Prints every clip name on the Animation component once at startup.
		foreach(AnimationState state in anim)
		{
			print(state.name);
		}

		TurnLeft  = anim["SteerLeft"];
		TurnRight = anim["SteerRight"];
		Crash = anim["Crash"];
	
		TurnLeft.blendMode  = AnimationBlendMode.Blend;
		TurnRight.blendMode = AnimationBlendMode.Blend;	
		Crash.blendMode = AnimationBlendMode.Blend;		
		
		anim.Play("SteerLeft");
		anim.Play("Crash");
	}
	
	void Update ()
	{

		float horizontal = Input.GetAxis("Horizontal");//Blends animations to the left and right depending on the joystick position
		if (horizontal > 0)
		{
			// Clip time acts as a pose position rather than playback. For example, horizontal 0.6
			// sets SteerRight to 0.6 seconds and SteerLeft to 0.
			TurnLeft.time = 0;
			TurnRight.time = horizontal;
		}
		else if (horizontal < 0)
		{	
			TurnLeft.time = -horizontal;
			TurnRight.time = 0;
		}
		else
		{
			TurnLeft.time = 0;
			TurnRight.time = 0;
		}
		
		anim.Blend("SteerLeft");
		anim.Blend("SteerRight");	

        if(Input.GetKeyDown(KeyCode.Space))
        {
			// Rewinding first makes each Space press restart Crash from the beginning.
			Crash.time = 0f;
			anim.Play("Crash");
		}
	}
}
