// Stands in for the Unity engine: the built-in components and assets that the game scripts use.
// Nothing is rendered or heard; a sound played is a log line.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public float drag;
        Vector3 m_Force;

        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        public void AddRelativeForce(Vector3 force) => m_Force += rotation * force;

        // One physics step of unit mass: force, then drag, then motion. Angular velocity is kept only.
        internal void Step()
        {
            velocity = (velocity + m_Force * Time.deltaTime) * (1 / (1 + drag * Time.deltaTime));
            m_Force = Vector3.zero;
            transform.position += velocity * Time.deltaTime;
        }
    }

    // An axis-aligned box around the object's position.
    public class Collider : Component
    {
        public Vector3 size = new Vector3(1, 1, 1);
        public bool isTrigger;
        public Bounds bounds => new Bounds(transform.position, size);
    }

    public class Collision
    {
        public GameObject gameObject;
    }

    public class Renderer : Component
    {
        public Vector3 size = new Vector3(1, 1, 1);
        public Material material = new Material();
        public Bounds bounds => new Bounds(transform.position, size);
    }

    public class Material : Object
    {
        public Color color = new Color(1, 1, 1, 1);
    }

    public class Texture2D : Object
    {
    }

    public class AudioClip : Object
    {
        public float length = 1;
    }

    public class AudioSource : Component
    {
        float m_fEnd = -1;

        public bool isPlaying => Time.time < m_fEnd;
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1);
        public void PlayOneShot(AudioClip clip, float volume)
        {
            m_fEnd = Time.time + clip.length;
            Debug.Log(gameObject.name + " plays " + clip.name);
        }
        public void Stop() => m_fEnd = -1;
    }

    // Orthographic: the screen's centre lies under the camera, which looks along its rotation.
    public class Camera : Component
    {
        public float orthographicSize = 5;

        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();

        public Ray ScreenPointToRay(Vector3 position)
        {
            float unit = 2 * orthographicSize / Screen.height;
            var turn = transform.rotation;
            var origin = transform.position
                + turn * new Vector3(1, 0, 0) * ((position.x - Screen.width * 0.5f) * unit)
                + turn * new Vector3(0, 1, 0) * ((position.y - Screen.height * 0.5f) * unit);
            return new Ray(origin, turn * new Vector3(0, 0, 1));
        }
    }
}
