using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Persists across scenes, carries the chosen car name from the showroom to the race, and starts
/// the race on Return.
/// </summary>
public class MasterManager : MonoBehaviour
{
	//Cars
    public string PlayerCarName;

    //Menu
    public bool StartedGame;
    Text text;

	// Use this for initialization
	void Start ()
    {
        text = GetComponentInChildren<Text>();

        // Must survive the scene load so the race can read PlayerCarName.
        DontDestroyOnLoad(gameObject);
        Application.LoadLevel("ChooseCar");
    }

    // Update is called once per frame
    void Update () {

        if (Input.GetKeyDown(KeyCode.Return) && StartedGame == false)
        {
            text.text = string.Empty;
            StartedGame = true;
            Application.LoadLevel("TerrainTest");
        }
    }
}
