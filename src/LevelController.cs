/*
 * Prepares a level in one of two ways. If a persistent MasterManager exists, it spawns the chosen
 * vehicle resource as the player. Otherwise it uses the PlayerKart already in the scene and gives
 * each Kart-tagged car a random colour. Every frame it shows the player's speed in a Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelController : MonoBehaviour {

    MasterManager Manager;

    GameObject Vehicle;
    KartController KartController;
    Rigidbody KartRB;

    Text text;
    Button GasPedal;
    Button BrakePedal;

	void Start () {

        Manager = FindObjectOfType(typeof(MasterManager)) as MasterManager;

        if (Manager)
        {
            print("Manager found");

            text = Manager.GetComponentInChildren<Text>();
            if(text)
            {
                text.fontSize = 24;
                text.alignment = TextAnchor.LowerCenter;

                print("Manager text found");
            }

            // PlayerCarName holds a Resources path written by Showroom, such as "Vehicles/kart2".
            Vehicle = (GameObject)Instantiate(Resources.Load(Manager.PlayerCarName, typeof(GameObject)));
            Vehicle.transform.position = new Vector3(0f, 5f, 0f);

            KartController = Vehicle.transform.GetComponent(typeof(KartController)) as KartController;
            // The tag is set before Init so the kart is not taken for AI. ResetMe needs the
            // rigidbody that Init caches, so Init must come first.
            KartController.gameObject.tag = "PlayerKart";
            KartController.Init();
            KartController.ResetMe();
            KartRB = KartController.GetComponent<Rigidbody>();
        }
        else
        {
            print("Manager not found");

            //Load Player Kart
            Vehicle = GameObject.FindGameObjectWithTag("PlayerKart");
            // In this branch a PlayerKart must already exist in the scene, along with a Canvas.
            KartController = Vehicle.transform.GetComponent(typeof(KartController)) as KartController;
            KartRB = KartController.GetComponent<Rigidbody>();
            KartController.Init();

            Canvas TestCanvas = FindObjectOfType(typeof(Canvas)) as Canvas;
            text = TestCanvas.GetComponentInChildren<Text>();

            if(text)
            {
                text.fontSize = 24;
                text.alignment = TextAnchor.LowerCenter;

                print("Canvas text found");
            }
            //Load AI
            GameObject[] AIKarts = GameObject.FindGameObjectsWithTag("Kart");

            foreach(GameObject AIKart in AIKarts)
            {
                Renderer Rend = AIKart.GetComponent<Renderer>();
                Material[] Mats = Rend.materials;
                // One random channel gets a random value, and the other two get 1 and 0. Example:
                // Rand 1 and HighLow true give green random, blue 1 and red 0. Alpha stays at
                // grey's 1.
                Color RndColor = Color.grey;
                bool HighLow = Random.value > 0.5f;
                float RndNumber = Random.value;

                int Rand = Random.Range(0, 3);
                RndColor[Rand] = RndNumber;
                RndColor[(Rand + (HighLow ? 1 : 2)) % 3] = 1f;
                RndColor[(Rand + (HighLow ? 2 : 1)) % 3] = 0f;

                foreach (Material Item in Mats)
                {
                    Item.color = RndColor;
                }
            }
            
        }
	}

	void Update () {

        if(text)
        {
            // Speed is shown as velocity times 1.75, truncated. For example, 20 units/s shows 35.
            text.text = Mathf.Abs((int)(KartRB.velocity.magnitude*1.75f)).ToString();
        }
	
	}
}
