using UnityEngine;

/// <summary>
/// Has no behaviour; collisions with it are handled by the physics alone.
/// </summary>
public class Boundary : MonoBehaviour
{	
	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{

	}

    void OnCollisionEnter(Collision collision)
    {
       
    }
}
