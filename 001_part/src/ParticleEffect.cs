/*
 * Animates a short-lived effect through three timed phases and then destroys its object. Phase 0
 * eases the XZ scale from 0.2 to 1 while unwinding a twist about the vertical axis. Phase 1 holds,
 * and phase 2 fades the child renderer's alpha to zero. Floating also lifts the object one unit
 * per second throughout.
 */
using UnityEngine;

public class ParticleEffect : MonoBehaviour {

    private float m_fTime;

    public bool Floating = false;

    private int m_iState = 0;

    public float m_fState0Length = 0.3f;
    public float m_fState1Length = 1.0f;
    public float m_fState2Length = 0.3f;

	void Start ()
	{
        m_iState = 0;
	    m_fTime = 0.0f;
	}
	
	// Update is called once per frame
	void Update () {

        if(Floating)
	    {
	        var newpos = transform.position;
            newpos.y +=  Time.deltaTime * 1.0f;
	        transform.position = newpos;
	    }

	    switch (m_iState)
	    {
                case 0:
                {
                    // Halfway through phase 0, t=0.5 gives a scale of 0.2+0.8*0.25 = 0.4 and a
                    // rotation of (1-0.4)*35 = 21 degrees.
                    var scale = Mathf.Clamp(m_fTime / m_fState0Length, 0.0f, 1.0f);
                    scale = 0.2f + 0.8f * scale * scale;
                    transform.localScale = new Vector3(scale, 1.0f, scale);
                    transform.rotation = Quaternion.AngleAxis((1.0f - scale) * 35.0f, Vector3.up);
                    break;
                }
                case 1:
                {
                    break;
                }
                case 2:
                {
                    var Alpha = 1.0f - (m_fTime - (m_fState0Length + m_fState1Length)) / (m_fState2Length);

                    var renderer = GetComponentInChildren<Renderer>();
                    renderer.material.color = new Color(1.0f, 1.0f, 1.0f, Alpha);
                    break;
                }
        }
            
        
        // Time advances after drawing, so a phase switch shows on the next frame. With the
        // defaults the object lives about 1.6 s.
        m_fTime += Time.deltaTime;

        switch(m_iState)
        {
            case 0:
                if (m_fTime > m_fState0Length)
                {
                    m_iState = 1;
                }
                break;
            case 1:
                if (m_fTime > m_fState0Length + m_fState1Length)
                {
                    m_iState = 2;
                }
                break;
            case 2:
                if (m_fTime > m_fState0Length + m_fState1Length + m_fState2Length)
                {
                    Destroy(gameObject);
                }
                break;
        }

	}
}
