using UnityEngine;

/// <summary>
/// Holds no state or behaviour.
/// </summary>
public class VehicleManager : MonoBehaviour {

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
