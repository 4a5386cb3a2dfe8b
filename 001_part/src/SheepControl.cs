/*
 * Moves each sheep by setting its rigidbody velocity toward a target point on every physics step.
 * A sheep near the player picks a point away from it, bent toward the end zone as the zone gets
 * close. After more than 120 steps without fleeing, it picks a random point in the shrunken
 * sheep-area bounds. A wolf-flagged sheep cycles on a step counter: it pulses, switches to wolf
 * graphics, and runs at wolfSpeed to the farthest tagged sheep, eating it within 3 units, then
 * reverts on arrival or at step 300.
 */
using System;
using UnityEngine;

public class SheepControl : MonoBehaviour
{
    private Vector3 targetPos;
    public Vector3 wtf;

    private Renderer gfx;

    public float fleeDistance = 5.0f;
    public float fleeSpeed = 3.0f;

    private GameObject endZone;
    /// <summary>
    /// The counter starts above 120, so the first step picks a wander point unless the sheep is
    /// already fleeing.
    /// </summary>
    private int movementCounter = 1000;

    public float homingFactor = 10.0f;
    public float wolfSpeed = 20.0f;
    public float centerFactor = 0.7f;

    public bool wolf = false;
    private int wolfTimer = 0;
    private bool runToTargetAsWolf = false;
    private GameObject huntedSheep;

    private Renderer sheepArea ;

    private float m_fLastKiss;

    public GameObject KissEffect;
    public GameObject EatSheepEffect;

    public GameObject SheepObj;
    public GameObject WolfGfx;
    public GameObject SheepGfx;

    public AudioClip[] SheepFlee;

    public AudioClip EatSheepSound;
    public AudioClip AttackingWolfSound;

    // Use this for initialization
    void Start()
    {
        targetPos = transform.position;
        gfx = GetComponentInChildren<Renderer>();

        endZone = GameObject.Find("EndZone");

        sheepArea = GameObject.FindGameObjectWithTag("SheepArea").GetComponentInChildren<Renderer>();

        // Starting 5 s in the past means kisses become possible once Time.time passes 10 s.
        m_fLastKiss = -5.0f;
        WolfGfx.active = false;
        SheepGfx.active = true;
    }

    GameObject FindFarthestSheep()
    {
        GameObject[] sheeps = GameObject.FindGameObjectsWithTag("Sheep");
        float LargestDist = 0.0f;
        GameObject ReturnSheep = null;
        foreach (GameObject go in sheeps)
        {
            if (go == this)
                continue;
            float distance = (go.transform.position - transform.position).magnitude;
            if (distance > LargestDist)
            {
                LargestDist = distance;
                ReturnSheep = go;
            }
        }
        return ReturnSheep;
    }

    void FixedUpdate()
    {
        GameObject Player = GameObject.FindGameObjectWithTag("Player");
        Vector3 Dist = Player.transform.position - transform.position;
        var WeAreAffected = true;
        if (WeAreAffected && Dist.magnitude < fleeDistance && !runToTargetAsWolf)
        {
            // Dist points from the sheep to the player and is blended toward the vector from the
            // end zone to the sheep. The target steps opposite the blend, so near the zone the
            // sheep heads into it. At 5 units with homingFactor 10 the blend is 0.5; at 10 or more
            // units the sheep simply flees the player.
            var towardsEndZone = transform.position - endZone.transform.position;
            var LerpValue = 1.0f - Mathf.Min(towardsEndZone.magnitude / homingFactor, 1.0f);
            Dist = Vector3.Lerp(Dist, towardsEndZone, LerpValue);
             
            targetPos = transform.position - (Dist.normalized) * fleeSpeed;
            targetPos.y = 0;
            movementCounter = 0;
            // About one step in 60 plays a random flee clip, and never while another clip is
            // playing.
            if(UnityEngine.Random.Range(0,60) == 0 && !audio.isPlaying)
            	audio.PlayOneShot(SheepFlee[UnityEngine.Random.Range(0,SheepFlee.Length)],0.4f);
        }


        if (movementCounter > 120)
        {
            Debug.Log("Sheep goes to middle");
            Bounds b = sheepArea.renderer.bounds;
            // Scaling the size keeps the centre, so with 0.7 the wander point falls in the middle
            // 70% along each axis.
            b.size *= centerFactor;
            targetPos.x = UnityEngine.Random.Range(b.min.x, b.max.x);
            targetPos.z = UnityEngine.Random.Range(b.min.z, b.max.z);
            targetPos.y = 0.0f;
            movementCounter = 0;
        }
        movementCounter++;

        // Handle wolf logic
        if (wolf)
        {
            // Sin takes the raw counter as radians, so the scale wobbles between 1.0 and 1.2
            // during steps 171–199.
            if (wolfTimer > 170 && wolfTimer < 200)
            {
                float newScale = Mathf.Sin(wolfTimer) * 0.1f + 1.1f;
                this.transform.localScale = new Vector3(newScale, 1, newScale);
            }
            else if (wolfTimer == 200)
            {
                this.transform.localScale = new Vector3(1, 1, 1);
                WolfGfx.active = true;
                SheepGfx.active = false;
                this.audio.PlayOneShot(AttackingWolfSound);
                // Find a new target.
                huntedSheep = FindFarthestSheep();
                if (huntedSheep != null)
                    targetPos = huntedSheep.transform.position;
                runToTargetAsWolf = true;
            }
            else if (wolfTimer == 300)
            {
                WolfGfx.active = false;
                SheepGfx.active = true;
                runToTargetAsWolf = false;
                wolfTimer = 0;
            }
            wolfTimer++;
        }

        Dist = targetPos - transform.rigidbody.transform.position;
        var finalSpeedMagnitude = fleeSpeed;
        if (runToTargetAsWolf)
            finalSpeedMagnitude = wolfSpeed;

        // A target closer than 3 units stops the sheep. For a running wolf, this is also where it
        // eats or drops its prey and turns back.
        if (Dist.magnitude > 3)
        {
            Dist = Dist.normalized * finalSpeedMagnitude;
            rigidbody.velocity = Dist;
        }
        else
        {
            if (runToTargetAsWolf)
            {
                if (huntedSheep != null)
                {
                    float distance = (huntedSheep.transform.position - transform.position).magnitude;
                    if (distance < 3.0f)
                    {
                        Instantiate(EatSheepEffect, huntedSheep.transform.position + Vector3.up * 1.0f, Quaternion.identity);
						this.audio.PlayOneShot(EatSheepSound);
                        Destroy(huntedSheep);
                    }
                    huntedSheep = null;
                }

                WolfGfx.active = false;
                SheepGfx.active = true;
                runToTargetAsWolf = false;
                wolfTimer = 0;
            }
            rigidbody.velocity = Vector3.zero;
        }

        Dist.y = 0.0f;
        // The body is yawed so its local +X faces the remaining offset to the target, using the
        // same Atan2 form as the player.
        rigidbody.rotation = Quaternion.Euler(0, 180 / Mathf.PI * Mathf.Atan2(-Dist.normalized.z, Dist.normalized.x), 0);
    }

    void OnCollisionEnter(Collision collision)
    {
        if (!wolf)
        {
            // Each non-wolf sheep spawns at most one kiss effect every 15 s, and only on touching
            // another non-wolf sheep.
            if (m_fLastKiss + 15.0f < Time.time)
            {
                // Look if it's a normal sheep
                SheepControl sc = collision.gameObject.GetComponent<SheepControl>();
                if (sc && !sc.wolf)
                {
                    Instantiate(KissEffect, transform.position + Vector3.up * 1.0f, Quaternion.identity);
                    m_fLastKiss = Time.time;
                    if (UnityEngine.Random.Range(0, 100) == 0)
                    {
                    }
                }
            }
        }
    }
}
