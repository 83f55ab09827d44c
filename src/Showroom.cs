/*
 * Runs the car selection screen. It spawns one vehicle from Resources under "Vehicles/" and orbits
 * the main camera around it. The Left and Right arrows cycle through CarNames with wrap-around.
 * Each choice is written to MasterManager.PlayerCarName for the level scene to spawn.
 */
using UnityEngine;
using UnityEngine.UI;

public class Showroom : MonoBehaviour
{
    MasterManager Manager;

    int CarChoice;

    string[] CarNames = new string[2];

    GameObject Vehicle;
    KartController KartController;

    void Start()
    {
        Manager = FindObjectOfType(typeof(MasterManager)) as MasterManager;

        if(Manager)
        {
            Text NewText = Manager.GetComponentInChildren<Text>();

            if(NewText)
            {
                NewText.fontSize = 24;
                NewText.text = "choose your vehicle";
            }
        }

        CarNames[0] = "kart2";
        CarNames[1] = "truck2";

        SwitchVehicles(0);
    }

    void SwitchVehicles(int index)
    {
        // The index wraps at both ends: 2 becomes 0 and -1 becomes 1.
        if (index > CarNames.Length - 1) { index = 0; }

        if (index < 0) { index = CarNames.Length - 1; }

        CarChoice = index;

        Destroy(Vehicle);

        Vehicle = (GameObject)Instantiate(Resources.Load("Vehicles/" + CarNames[index], typeof(GameObject)));
        Vehicle.transform.position = new Vector3(0f, 5f, 0f);

        KartController = Vehicle.transform.GetComponent(typeof(KartController)) as KartController;
        // This tag keeps KartController away from the player input path and skips its water check.
        KartController.gameObject.tag = "ShowroomStaticVehicle";

        if(Manager)
        {
            Manager.PlayerCarName = "Vehicles/" + CarNames[index];
        }
    }

    void Update()
    {
        // The huge brake is applied every frame. KartController caps each wheel's brake torque at
        // the rigidbody mass, which holds the car still.
        KartController.BrakePedal = 1000000f;

        float TimeRot = Time.time;
        float SpinRad = 10f;

        // The camera circles at radius 10 and height 5, moving one radian per second, so a full
        // turn takes about 6.3 seconds.
        Camera.main.transform.position = new Vector3(SpinRad * Mathf.Cos(TimeRot), 5f, SpinRad * Mathf.Sin(TimeRot));
        Camera.main.transform.LookAt(Vehicle.transform.position);

        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            CarChoice -= 1;
            SwitchVehicles(CarChoice);
        }

        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            CarChoice += 1;
            SwitchVehicles(CarChoice);

        }
    }
}
