using UnityEngine;

/// <summary>
/// Empty component, used as a scene marker only.
/// </summary>
public class ObjectGroup : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
}
