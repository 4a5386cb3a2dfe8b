// Stands in for the Unity engine's player: the levels, the scene, the frame loop that sends the
// scripts their messages, and the input that the host feeds in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<(string name, Action layout)> s_Levels = new();
        internal static List<GameObject> s_Scene = new();
        internal static List<Object> s_Doomed = new();
        internal static int s_iFrame, s_iLoaded, s_iPending = -1, s_iMouseDownFrame = -1;
        static bool s_bMouseHeld;
        internal static HashSet<string> s_KeysWereHeld = new();
        static HashSet<(Collider, Collider)> s_Touching = new();

        public static readonly List<string> Log = new(), Gui = new();
        public static Vector3 Mouse;
        public static bool Quitting;
        public static HashSet<string> KeysHeld = new();
        public static IEnumerable<GameObject> Scene => s_Scene;

        // A press counts as a button down in the next frame.
        public static bool MouseHeld
        {
            get => s_bMouseHeld;
            set
            {
                if (value && !s_bMouseHeld)
                    s_iMouseDownFrame = s_iFrame;
                s_bMouseHeld = value;
            }
        }

        // Registers the levels in build order and loads the first, from a fresh state.
        public static void Start(params (string name, Action layout)[] levels)
        {
            s_Levels = levels.ToList();
            s_iFrame = 0;
            Random.s_Generator = new System.Random(1);
            Log.Clear();
            KeysHeld.Clear();
            s_KeysWereHeld.Clear();
            MouseHeld = Quitting = false;
            Load(0);
        }

        // Keeps a prefab and its children out of the scene.
        public static void KeepOut(GameObject prefab)
        {
            foreach (var go in prefab.Tree())
                s_Scene.Remove(go);
        }

        // A frame rendered faster than the physics rate runs no fixed step; a slower one, several.
        public static void Frame(int fixedSteps = 1)
        {
            // Start is the only message a new behaviour gets here; Unity also sends Awake and
            // OnEnable, which no script receives in this stub.
            foreach (var behaviour in Components<MonoBehaviour>().Where(b => !b.m_Started))
            {
                behaviour.m_Started = true;
                Send(behaviour, "Start");
            }
            for (int i = 0; i < fixedSteps; i++)
            {
                Broadcast("FixedUpdate");
                foreach (var body in Components<Rigidbody>())
                    body.Step();
                Contacts();
            }
            Broadcast("Update");
            Gui.Clear();
            // OnGUI is sent once a frame here, while Unity sends it once per GUI event, several
            // times a frame.
            Broadcast("OnGUI");

            foreach (var doomed in s_Doomed.ToList())
                Kill(doomed);
            s_Doomed.Clear();
            s_iFrame++;
            s_KeysWereHeld = new HashSet<string>(KeysHeld);
            if (s_iPending >= 0)
                Load(s_iPending);
        }

        static void Load(int index)
        {
            foreach (var go in s_Scene.ToList())
                Kill(go);
            s_Touching.Clear();
            Gui.Clear();
            s_iLoaded = index;
            s_iPending = -1;
            s_Levels[index].layout();
        }

        static void Kill(Object doomed)
        {
            if (doomed is GameObject go)
            {
                go.transform.m_Parent?.m_Children.Remove(go.transform);
                foreach (var part in go.Tree().ToList())
                {
                    s_Scene.Remove(part);
                    foreach (var component in part.m_Components)
                        component.m_Destroyed = true;
                    part.m_Destroyed = true;
                }
            }
            else
            {
                doomed.m_Destroyed = true;
            }
        }

        internal static List<GameObject> Active() => s_Scene.Where(g => !g.m_Destroyed && g.active).ToList();
        internal static List<T> Components<T>() where T : Component => Active().SelectMany(g => g.m_Components.OfType<T>()).ToList();

        // Box overlaps where one side has a Rigidbody: trigger enter, stay and exit, or a collision
        // on first contact, to both sides.
        static void Contacts()
        {
            var colliders = Components<Collider>();
            var touching = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    var (a, b) = (colliders[i], colliders[j]);
                    if ((!a.rigidbody && !b.rigidbody) || !Overlap(a.bounds, b.bounds))
                        continue;
                    touching.Add((a, b));
                    bool wasTouching = s_Touching.Contains((a, b));
                    // Unlike Unity, colliding bodies are never pushed apart, and a collision sends
                    // only OnCollisionEnter, never OnCollisionStay or OnCollisionExit.
                    if (a.isTrigger || b.isTrigger)
                        Both(a, b, wasTouching ? "OnTriggerStay" : "OnTriggerEnter", a, b);
                    else if (!wasTouching)
                        Both(a, b, "OnCollisionEnter", new Collision { gameObject = a.gameObject }, new Collision { gameObject = b.gameObject });
                }
            foreach (var (a, b) in s_Touching.Except(touching))
                if ((a.isTrigger || b.isTrigger) && a.gameObject.active && b.gameObject.active)
                    Both(a, b, "OnTriggerExit", a, b);
            s_Touching = touching;
        }

        static void Both(Collider a, Collider b, string message, object aside, object bside)
        {
            foreach (var behaviour in a.gameObject.m_Components.OfType<MonoBehaviour>().ToList())
                Send(behaviour, message, bside);
            foreach (var behaviour in b.gameObject.m_Components.OfType<MonoBehaviour>().ToList())
                Send(behaviour, message, aside);
        }

        static bool Overlap(Bounds a, Bounds b)
        {
            for (int i = 0; i < 3; i++)
                if (a.min[i] >= b.max[i] || b.min[i] >= a.max[i])
                    return false;
            return true;
        }

        static void Broadcast(string message)
        {
            foreach (var behaviour in Components<MonoBehaviour>())
                Send(behaviour, message);
        }

        // Messages go by name, private methods too; inactive objects get none. An exception is
        // logged and the frame goes on, as in Unity.
        static void Send(MonoBehaviour behaviour, string message, params object[] args)
        {
            if (!behaviour.gameObject.active || behaviour.m_Destroyed)
                return;
            try
            {
                behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.Log(e.InnerException.GetType().Name + ": " + e.InnerException.Message);
            }
        }
    }
}
