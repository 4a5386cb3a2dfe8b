// Stands in for the Unity engine: objects, game objects, their components and transforms.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool m_Destroyed;

        // A destroyed object compares equal to null, as in Unity.
        static bool Dead(Object o) => (object)o == null || o.m_Destroyed;
        public static implicit operator bool(Object o) => !Dead(o);
        public static bool operator ==(Object a, Object b) => Dead(a) ? Dead(b) : !Dead(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => base.Equals(o);
        public override int GetHashCode() => base.GetHashCode();

        // Deferred to the end of the frame.
        public static void Destroy(Object obj) => Engine.s_Doomed.Add(obj);

        // Clones a GameObject with its children and components into the scene root, pointing every
        // field that referred inside the original at the clone's counterpart.
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<Object, Object>();
            // Only a GameObject can be copied here; Unity also takes a component, copies its whole
            // object and returns the copy's component.
            var clone = Clone((GameObject)original, map, null);
            foreach (var copy in map.Values)
                for (var type = copy.GetType(); type != typeof(object); type = type.BaseType)
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var value = field.GetValue(copy);
                        if (value is Object inside && map.TryGetValue(inside, out var counterpart))
                            field.SetValue(copy, counterpart);
                        else if (value is Material material)
                            field.SetValue(copy, new Material { color = material.color });
                    }
            clone.name = original.name + "(Clone)";
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            return clone;
        }

        static GameObject Clone(GameObject original, Dictionary<Object, Object> map, Transform parent)
        {
            var go = (GameObject)original.MemberwiseClone();
            map[original] = go;
            go.m_Components = original.m_Components.Select(c => (Component)(map[c] = (Component)c.MemberwiseClone())).ToList();
            go.transform.m_Children = new List<Transform>();
            go.transform.m_Parent = parent;
            parent?.m_Children.Add(go.transform);
            Engine.s_Scene.Add(go);
            foreach (var child in original.transform.m_Children)
                Clone(child.gameObject, map, go.transform);
            return go;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        bool m_Active = true;
        internal List<Component> m_Components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            Engine.s_Scene.Add(this);
            AddComponent<Transform>();
        }

        // Children of an inactive object are inactive.
        public bool active
        {
            get => m_Active && (transform.parent == null || transform.parent.gameObject.active);
            set => m_Active = value;
        }
        public Transform transform => GetComponent<Transform>();
        public AudioSource audio => GetComponent<AudioSource>();
        public Rigidbody rigidbody => GetComponent<Rigidbody>();
        public Renderer renderer => GetComponent<Renderer>();

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            m_Components.Add(component);
            return component;
        }
        public T GetComponent<T>() where T : Component => m_Components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>() where T : Component => GetComponentsInChildren<T>().FirstOrDefault();
        // This object first; inactive ones are skipped.
        public T[] GetComponentsInChildren<T>() where T : Component =>
            Tree().Where(g => g.active).SelectMany(g => g.m_Components.OfType<T>()).ToArray();
        internal IEnumerable<GameObject> Tree() =>
            transform.m_Children.SelectMany(c => c.gameObject.Tree()).Prepend(this);

        public static GameObject Find(string name) => Engine.Active().FirstOrDefault(g => g.name == name);
        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        /// <summary>
        /// A tag that no object carries gives an empty array here; Unity throws for a tag that is
        /// not defined in the project.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.Active().Where(g => g.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public Rigidbody rigidbody => gameObject.rigidbody;
        public AudioSource audio => gameObject.audio;
        public Renderer renderer => gameObject.renderer;
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() where T : Component => gameObject.GetComponentInChildren<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool m_Started;
    }

    public class Transform : Component
    {
        Vector3 m_LocalPosition;
        internal Transform m_Parent;
        internal List<Transform> m_Children = new List<Transform>();
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        // A child follows its parent's position.
        public Vector3 position
        {
            // Only the parent's position is added; Unity also applies the parent's rotation and
            // scale, whereas rotation here stays the object's own.
            get => m_Parent ? m_Parent.position + m_LocalPosition : m_LocalPosition;
            set => m_LocalPosition = m_Parent ? value - m_Parent.position : value;
        }
        public Transform parent
        {
            get => m_Parent;
            set
            {
                var keep = position;
                m_Parent?.m_Children.Remove(this);
                m_Parent = value;
                value?.m_Children.Add(this);
                position = keep;
            }
        }
    }
}
