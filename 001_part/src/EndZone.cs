/*
 * Counts sheep that settle inside this trigger and decides whether the level is won or lost. While
 * a non-wolf sheep stays inside, its rigidbody drag climbs each frame. At 200 the sheep is
 * destroyed and the collected count rises. CanWin adds this count to the living non-wolf sheep
 * under the herd object. OnGUI draws the tally, plus a win or game-over panel that disables player
 * control, and hasplayedmelody ensures at most one ending clip plays.
 */
using UnityEngine;

public class EndZone : MonoBehaviour
{
    public int NumRequiredSheep = 1;

    /// <summary>
    /// Set to zero in Start and only incremented after that; each sheep counts once because it is
    /// destroyed in the same step.
    /// </summary>
    private int m_iSheepsCollected;

    /// <summary>
    /// If the find in Start returns nothing, CanWin counts zero living sheep.
    /// </summary>
    private GameObject m_Herd;

    public Texture2D SheepTex;
    public Texture2D MissingSheepTex;

    public Texture2D SignWinTex;
    public Texture2D SignGameOverTex;

    public AudioClip CollectSheep;
    public AudioClip WinLevel;
    public AudioClip GameOver;

    private bool hasplayedmelody;

	// Use this for initialization
	void Start ()
	{
	    m_iSheepsCollected = 0;
        m_Herd = GameObject.Find("SheepHerd");
        hasplayedmelody = false;
	}

    // Update is called once per frame
    void Update()
    {
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Sheep")
        {
            SheepControl sc = other.gameObject.GetComponent<SheepControl>();
            if (sc)
            {
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.tag == "Sheep")
        {
            SheepControl sc = other.gameObject.GetComponent<SheepControl>();
            if (sc)
            {
                // A sheep that leaves before being collected gets its drag set back to 10, so a
                // later visit builds up from 10 again.
                sc.rigidbody.drag = 10.0f;
            }
        }
    }

    void OnTriggerStay(Collider other)
    {
        if (other.gameObject.tag == "Sheep")
        {
            SheepControl sc = other.gameObject.GetComponent<SheepControl>();
            if(sc && !sc.wolf)
            {
                // Drag grows by 300 per second, so from 10 it takes about (200-10)/300 ≈ 0.63 s of
                // continuous stay to reach 200.
                if (sc.rigidbody.drag <= 200.0f)
                {
                    sc.rigidbody.drag += 300.0f * Time.deltaTime;
                    if (sc.rigidbody.drag >= 200.0f)
                    {
                        // Only sheep before the last needed one play the collect clip; the final
                        // one gets the win melody. With a target of 3, counts 0 and 1 pass (1<3,
                        // 2<3) and count 2 does not (3<3 is false).
                        if (m_iSheepsCollected + 1 < NumRequiredSheep)
						{
							audio.PlayOneShot(CollectSheep);
						}
                        Destroy(sc.gameObject);
                        ++m_iSheepsCollected;
                        if (!hasplayedmelody && m_iSheepsCollected == NumRequiredSheep)
                        {
                            hasplayedmelody = true;
                            GameObject.Find("Music").audio.Stop();
                            GameObject.Find("Music").audio.PlayOneShot(WinLevel);
                        }
                    }
                }
            }
        }

        // This runs on every stay callback for any collider, so a loss is detected only while
        // something remains in the zone.
        if(!hasplayedmelody && !CanWin())
        {
            hasplayedmelody = true;
            GameObject.Find("Music").audio.Stop();
            GameObject.Find("Music").audio.PlayOneShot(GameOver);
        }

    }

    /// <summary>
    /// Winning stays possible while living non-wolf sheep plus collected ones reach the target. For
    /// example, a target of 3 with 1 collected and 1 left gives 2 &lt; 3, so it returns false.
    /// </summary>
    bool CanWin()
    {
        int iSheepCount = 0;
        if (m_Herd)
        {
            SheepControl[] sheeps = m_Herd.GetComponentsInChildren<SheepControl>();
            foreach (SheepControl sheep in sheeps)
            {
                if (!sheep.wolf)
                {
                    iSheepCount++;
                }
            }
        }

        return (iSheepCount + m_iSheepsCollected) >= NumRequiredSheep;
    }

    void OnGUI()
    {
        var width = Screen.width - 80.0f ;
        var height = 100f;

        var rect = new Rect(40.0f, Screen.height - height - 40.0f, width, height);
        GUILayout.BeginArea(rect);
        GUILayout.BeginHorizontal();

        // Icons step 48 px apart but are wider than that, so neighbours overlap. Collected sheep
        // come first, then placeholders up to the target.
        for (int i = 0; i < m_iSheepsCollected; ++i)
        {
            var r = new Rect(i * 48.0f  , 0.0f, 60.0f, 70.0f);
            GUI.Label(r, SheepTex);
        }

        for (int i = m_iSheepsCollected; i < NumRequiredSheep; ++i)
        {
            var r = new Rect(i * 48.0f, 0.0f, 70.0f, 70.0f);
            GUI.Label(r, MissingSheepTex);
        }

        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.EndArea();

        // The win check comes before the loss check. Both panels clear AllowControl on every frame
        // they are drawn, and both offer reloading the current level or the menu scene.
        if(m_iSheepsCollected >= NumRequiredSheep)
        {
            var player = GameObject.FindGameObjectWithTag("Player");
            player.GetComponent<PlayerControl>().AllowControl = false;

            var winRectWidth = 512.0f;
            var winRectHeight = 256.0f;
            var winRect = new Rect((Screen.width - winRectWidth) * 0.5f, (Screen.height - winRectHeight) * 0.5f, winRectWidth, winRectHeight);

            GUILayout.BeginArea(winRect);
            GUILayout.BeginVertical();
            GUILayout.Label("Congratulations. You saved all the sheep you needed");
            if (GUILayout.Button("Play again"))
            {
                Application.LoadLevel(Application.loadedLevel);
            }
            if (GUILayout.Button("Back to menu"))
            {
                Application.LoadLevel("menu");
            }
            GUILayout.EndVertical();
            GUILayout.EndArea();
        }
        else if(!CanWin())
        {
            var player = GameObject.FindGameObjectWithTag("Player");
            player.GetComponent<PlayerControl>().AllowControl = false;

            var winRectWidth = 512.0f;
            var winRectHeight = 256.0f;
            var winRect = new Rect((Screen.width - winRectWidth) * 0.5f, (Screen.height - winRectHeight) * 0.5f, winRectWidth, winRectHeight);

            GUILayout.BeginArea(winRect);
            GUILayout.BeginVertical();
            GUILayout.Label("Game over. There are not enough sheep left alive.");
            if (GUILayout.Button("Restart level"))
            {
                Application.LoadLevel(Application.loadedLevel);
            }
            if (GUILayout.Button("Back to menu"))
            {
                Application.LoadLevel("menu");
            }
            GUILayout.EndVertical();
            GUILayout.EndArea();
        }
    }
}
