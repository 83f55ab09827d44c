using UnityEngine;

/// <summary>
/// Per-wheel settings; the collider and the visible mesh are assigned separately.
/// </summary>
public class WheelController : MonoBehaviour {

    public WheelCollider Collider;
    public GameObject Mesh;

    public float SteerMode;

    public bool Powered;
    public bool Spinning;

    //selecting kart controller script
    KartController KartController;

    // Use this for initialization
    void Start()
    {
        // Found on this object or a parent.
        KartController = this.gameObject.GetComponentInParent<KartController>();
    }
}
