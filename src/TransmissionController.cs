/*
 * Stores gearbox settings and moves the Gear index up or down from a rev value, keeping it within
 * GearRatio's indices.
 */
using UnityEngine;

public class TransmissionController : MonoBehaviour {

    public float Efficiency;
    public float DifferentialRatio;
    public float[] TorqueCurve = new float[5];
    public float[] GearRatio = new float[4];
    public int Gear;

    // Use this for initialization
    void Start () {
		
	}
	
	/// <summary>
	/// Revs above 1 shifts up, below 0.75 shifts down, and in between the gear holds; e.g. Gear 3
	/// with four ratios and Revs 1.2 clamps back to 3.
	/// </summary>
	public void ShiftGears(float Revs){
        if(Revs > 1.0f) {
            Gear++;
            

            if (Gear > GearRatio.Length - 1) {
                Gear = GearRatio.Length -1;
            }
        }
        if (Revs < 0.75) {
            Gear--;

            if (Gear < 0) {
                Gear = 0;
            }
        }
    }
}
