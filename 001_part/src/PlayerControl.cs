/*
 * Steers the player's rigidbody toward the clicked ground point and lets a click near a sheep
 * remove it. Update latches mouse-down and escape-up, and FixedUpdate consumes them. Escape loads
 * the menu. A click hitting a SheepControl within HitWolfRadius of the player destroys it and
 * skips movement for that step, while holding the button turns and pushes toward the ray hit.
 * Killing a wolf starts a countdown that ends by instantiating a new wolf-flagged sheep at the
 * origin.
 */
using UnityEngine;

public class PlayerControl : MonoBehaviour {
	
	public float speed = 1.0f;
	public float TurnSpeed = 10.0f;
    private Vector3 targetPos;
    public GameObject HitWolfEffect;
    public GameObject SheepObj;
    public AudioClip HitSheep;
    public AudioClip HitWolf;
    public AudioClip HittingSound;
    public AudioClip SnedigMusik;
    public AudioClip HappyMusik;

    // When you kill any sheep, how close do you need to be to the damned thing to kill it?
    public float HitWolfRadius  = 4.0f;
    public float WolfSpawnDelay = 20.0f;

    /// <summary>
    /// A negative value means idle. A wolf kill sets it to WolfSpawnDelay seconds, and it returns
    /// to -1 after spawning.
    /// </summary>
    private float m_fSpawnWolfCountdown = -1.0f;

    /// <summary>
    /// A click and an escape release, latched in Update until the next physics step.
    /// </summary>
    private bool m_bClicked;
    private bool m_bEscapeReleased;


    public bool AllowControl = true;
 
    // Use this for initialization
	void Start ()
	{
	    targetPos = transform.rigidbody.transform.position;
	    AllowControl = true;		
		GameObject.Find("Music").audio.Stop();
		GameObject.Find("Music").audio.PlayOneShot(SnedigMusik);
	}

    // Button-down and key-up hold for one rendered frame only, and a frame may run no physics step.
    void Update()
    {
        if (Input.GetButtonDown("Movement"))
            m_bClicked = true;
        if (Input.GetKeyUp("escape"))
            m_bEscapeReleased = true;
    }

    void FixedUpdate()
    {
        if(m_bEscapeReleased)
        {
            Application.LoadLevel("menu");
        }

        // Inside FixedUpdate, Time.deltaTime is the fixed step, so this counts physics seconds.
        if (m_fSpawnWolfCountdown >= 0.0f)
        {
            m_fSpawnWolfCountdown -= Time.deltaTime;
            if (m_fSpawnWolfCountdown <= 0.0f)
            {
                // Spawn a new wolf
                GameObject sheepsGO = GameObject.Find("SheepHerd");
                if (sheepsGO)
                {
                    GameObject newSheep = Instantiate(SheepObj, Vector3.zero, Quaternion.identity) as GameObject;
                    newSheep.GetComponent<SheepControl>().wolf = true;
					GameObject.Find("Music").audio.Stop();
					GameObject.Find("Music").audio.PlayOneShot(SnedigMusik);
                }
                m_fSpawnWolfCountdown = -1;
            }
        }

        // The latch is copied and cleared before use, so one click is handled by exactly one
        // physics step.
        bool bClicked = m_bClicked;
        m_bClicked = false;
        if (AllowControl && bClicked)
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            
            if(Physics.Raycast(ray, out hit, 512.0f ))
            {
                var hitPoint = ray.GetPoint(hit.distance);
                SheepControl sc = hit.collider.GetComponent<SheepControl>();
                if (sc)
                {
                   
                    // The distance is measured from the player to the hit point on the sheep's
                    // collider, not to the sheep's origin.
                    var Dist = (hitPoint - transform.position);
                    if(Dist.magnitude < HitWolfRadius)
                    {
                      if (sc.wolf)
                      {
                      		audio.PlayOneShot(HitWolf);
                            GameObject.Find("Music").audio.Stop();
                            GameObject.Find("Music").audio.PlayOneShot(HappyMusik,0.1f);
                            m_fSpawnWolfCountdown = WolfSpawnDelay;
                      }
                      else
                      {
                          audio.PlayOneShot(HitSheep);
                      }
                      Instantiate(HitWolfEffect, hitPoint + Vector3.up*1.0f, Quaternion.identity);
                      Destroy(sc.gameObject);
                      // Returning skips steering for this step, so the killing press does not also
                      // move the player now.
                      return;
                    }
                }
            }
        }

        if (AllowControl && Input.GetButton("Movement"))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, 256.0f))
            {
                targetPos = ray.GetPoint(hit.distance);
                Vector3 targetDir = targetPos - transform.rigidbody.transform.position;
                targetDir.y = 0;

                // Clamp it against speed
                if (targetDir.magnitude > speed)
                {
                    targetDir = targetDir.normalized * speed;
                }

                // A yaw of Atan2(-z, x) points the body's local +X along the target direction,
                // which matches the force applied along local X below.
                Quaternion newRotation = Quaternion.Euler(0, 180/Mathf.PI * Mathf.Atan2(-targetDir.normalized.z, targetDir.normalized.x), 0);
                Quaternion oldRotation = transform.rigidbody.transform.rotation;
                // With a 0.02 s step and TurnSpeed 10, the factor is 0.2, so each step covers a
                // fifth of the remaining turn.
                rigidbody.rotation = Quaternion.Lerp(oldRotation, newRotation, Time.deltaTime*TurnSpeed);

                rigidbody.AddRelativeForce(new Vector3(speed, 0, 0));    
            }
        }

        // clamp angular velocity to zero if linear velocity is below threshold
        if (rigidbody.velocity.magnitude < 1.0f)
        {
            rigidbody.angularVelocity = Vector3.zero;
        }
    }
}
