/*
 * Plays engine, screech and crash sounds only while the main camera is within RolloffDistance. On
 * entering range it adds three 3D AudioSources; on leaving, it destroys every AudioSource on the
 * object. While active, engine pitch follows KartController.Revs and screech pitch follows speed.
 * The screech plays only while Spinning, and a pending Crash flag is played once and cleared.
 * KartController is looked up in StartSound.
 */
using UnityEngine;

public class KartAudio : MonoBehaviour
{
	[SerializeField] public AudioClip EngineClip;
    [SerializeField] public AudioClip ScreechClip;
    [SerializeField] public AudioClip CrashClip;

    public float RolloffDistance = 15000f;
	public float PitchMultiplier = 1f;
	public float PitchMin = 1f;
	public float PitchMax = 6f;

	private AudioSource Engine;
    private AudioSource Screech;
    private AudioSource Crash;

    private KartController KartController;

	private bool StartedSound;

	void Update(){

        Vector3 localDelta = Camera.main.transform.position - transform.position;

        // Squared distances are compared to avoid a square root. With the default 15000, the
        // threshold is 2.25e8.
        float Distance = localDelta.sqrMagnitude;

		if(StartedSound && Distance > RolloffDistance * RolloffDistance)
        {
            StopSound();
		}
		         
		// Exactly at the threshold neither branch fires, and the current state is kept.
		if(!StartedSound && Distance < RolloffDistance * RolloffDistance)
        {
            StartSound();
		}

		if(StartedSound)
        {
			// ULerp does not clamp. Revs 0 gives 1, 0.5 gives 3.5 and 1 gives 6. Values above 1
			// are capped by the Min below, but negative values are not floored here.
			float Pitch = ULerp(PitchMin, PitchMax, KartController.Revs);
			Pitch = Mathf.Min(PitchMax, Pitch);

			Engine.pitch = Pitch * PitchMultiplier;
			Engine.volume = 1f;
			
			// Example: 25 units/s gives a screech pitch of 1.5.
			Screech.pitch = 1f + gameObject.GetComponent<Rigidbody>().velocity.magnitude / 50f;
			Screech.volume = 0.65f;
			
			if(KartController.Spinning)
            {
				if(!Screech.isPlaying)
                {
					// The screech loop is started by Play during setup, then paused whenever the
					// kart is not spinning. UnPause resumes it from where it stopped.
					Screech.UnPause();
				}
			}
            else
            {
				Screech.Pause();
			}
			
            // Crash is set by KartController on hard collisions and consumed here. A flag raised
            // while out of range stays set until sound starts again.
            if(KartController.Crash)
            {
                Crash.Play();
                KartController.Crash = false;
            }
		}
	}
	
	void StartSound()
    {
        KartController = GetComponent<KartController>();

        Engine = SetUpEngineAudioSource(EngineClip);
        Screech = SetUpScreechAudioSource(ScreechClip);
        Crash = SetUpCrashAudioSource(CrashClip);

        StartedSound = true;
	}

    void StopSound()
    {
        // This removes all AudioSource components on the GameObject, not only the three created in
        // StartSound.
        AudioSource[] AudioSources = GetComponents<AudioSource>();

        foreach(AudioSource Item in AudioSources)
        {
            Destroy(Item);
        }

		StartedSound = false;
	}

    AudioSource SetUpEngineAudioSource(AudioClip clip)
    { 
		AudioSource NewAudioSource = gameObject.AddComponent<AudioSource>();

		NewAudioSource.clip = clip;
		// The engine starts silent; Update raises its volume to 1 on the next frame.
		NewAudioSource.volume = 0f;
		NewAudioSource.loop = true;
		// A random start offset keeps the loops of several karts out of step.
		NewAudioSource.time = Random.Range(0f, clip.length);
		NewAudioSource.Play();
		NewAudioSource.minDistance = 5f;
		NewAudioSource.maxDistance = RolloffDistance;
		NewAudioSource.spatialBlend = 1f;
		NewAudioSource.dopplerLevel = 1f;
		NewAudioSource.rolloffMode = AudioRolloffMode.Logarithmic;
		
		return NewAudioSource;
	}

    AudioSource SetUpScreechAudioSource(AudioClip clip)
    {
        AudioSource NewAudioSource = gameObject.AddComponent<AudioSource>();

        NewAudioSource.clip = clip;
        NewAudioSource.volume = 1f;
        NewAudioSource.loop = true;
        NewAudioSource.time = Random.Range(0f, clip.length);
        NewAudioSource.Play();
        NewAudioSource.minDistance = 5f;
        NewAudioSource.maxDistance = RolloffDistance;
        NewAudioSource.spatialBlend = 1f;
        NewAudioSource.dopplerLevel = 1f;
        NewAudioSource.rolloffMode = AudioRolloffMode.Logarithmic;

        return NewAudioSource;
    }

    AudioSource SetUpCrashAudioSource(AudioClip clip)
    {
        AudioSource NewAudioSource = gameObject.AddComponent<AudioSource>();

        NewAudioSource.clip = clip;
        NewAudioSource.volume = 1f;
        // The crash source is not started here; Update calls Play when a crash is flagged.
        NewAudioSource.loop = false;
        NewAudioSource.time = 0f;
        NewAudioSource.minDistance = 5f;
        NewAudioSource.maxDistance = RolloffDistance;
        NewAudioSource.spatialBlend = 1f;
        NewAudioSource.dopplerLevel = 1f;
        NewAudioSource.rolloffMode = AudioRolloffMode.Logarithmic;

        return NewAudioSource;
    }

    /// <summary>
    /// Linear interpolation with no clamping: value 0 gives from and value 1 gives to.
    /// </summary>
    static float ULerp(float from, float to, float value)
    {
        return (1.0f - value) * from + value * to;
    }
}
