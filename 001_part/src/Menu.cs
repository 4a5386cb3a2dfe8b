/*
 * Draws a full-screen title image with two buttons at fixed pixel positions: one loads the level3
 * scene and the other quits.
 */
using UnityEngine;

public class Menu : MonoBehaviour
{
    public Texture2D TitleScreen;
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnGUI()
    {
        var r = new Rect(0.0f, 0.0f, Screen.width, Screen.height);
        GUI.Label(r, TitleScreen);

        // The positions are absolute pixels and do not scale with screen size.
        var menuRect = new Rect(580.0f, 556.0f, 300.0f, 20.0f);
        if(GUI.Button(menuRect, "Play Game"))
        {
            Application.LoadLevel("level3");
        }

        var quitRect = new Rect(580.0f, 580.0f, 300.0f, 20.0f);
        if (GUI.Button(quitRect, "Quit"))
        {
            Application.Quit();
        }
    }
}
