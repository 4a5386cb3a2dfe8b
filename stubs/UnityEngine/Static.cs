// Stands in for the Unity engine: the static services that the game scripts call, fed by Engine.
using System;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width => 1280;
        public static int height => 720;
    }

    public static class Time
    {
        /// <summary>
        /// This value is fixed and the same in Update and FixedUpdate; in Unity, deltaTime in
        /// Update is the measured frame time.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float time => Engine.s_iFrame * deltaTime;
    }

    public static class Random
    {
        internal static System.Random s_Generator = new System.Random(1);
        public static int Range(int min, int max) => s_Generator.Next(min, max);
        public static float Range(float min, float max) => min + (max - min) * (float)s_Generator.NextDouble();
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Log.Add(message.ToString());
    }

    // The mouse is the "Movement" button; the position has its origin at the bottom left.
    public static class Input
    {
        public static Vector3 mousePosition => Engine.Mouse;
        /// <summary>
        /// Any button name reads the mouse here; Unity throws for a name that its input settings do
        /// not define.
        /// </summary>
        public static bool GetButton(string button) => Engine.MouseHeld;
        public static bool GetButtonDown(string button) => Engine.MouseHeld && Engine.s_iMouseDownFrame == Engine.s_iFrame;
        public static bool GetKeyUp(string key) => Engine.s_KeysWereHeld.Contains(key) && !Engine.KeysHeld.Contains(key);
    }

    public static class Application
    {
        public static int loadedLevel => Engine.s_iLoaded;
        public static void LoadLevel(string name) => LoadLevel(Engine.s_Levels.FindIndex(l => l.name == name));
        public static void LoadLevel(int index) => Engine.s_iPending = index;
        public static void Quit()
        {
            Engine.Quitting = true;
            Debug.Log("Application quits");
        }
    }

    public static class Physics
    {
        // The nearest active collider box that the ray enters, triggers included.
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = new RaycastHit { distance = maxDistance };
            foreach (var collider in Engine.Components<Collider>())
            {
                var box = collider.bounds;
                float near = 0, far = float.MaxValue;
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    float from = ray.origin[i], step = ray.direction[i];
                    if (MathF.Abs(step) < 1e-6f)
                    {
                        if (from < box.min[i] || from > box.max[i]) far = -1;
                        continue;
                    }
                    float t1 = (box.min[i] - from) / step, t2 = (box.max[i] - from) / step;
                    near = MathF.Max(near, MathF.Min(t1, t2));
                    far = MathF.Min(far, MathF.Max(t1, t2));
                }
                if (near <= far && near <= hit.distance)
                    hit = new RaycastHit { distance = near, collider = collider };
            }
            return hit.collider != null;
        }
    }

    // What a frame draws is kept as text lines; a button is true in the frame in which the mouse
    // went down inside it.
    public static class GUI
    {
        public static void Label(Rect position, Texture2D image) => GUILayout.Draw(position, "label " + image?.name);
        public static bool Button(Rect position, string text) => GUILayout.Draw(position, "button " + text);
    }

    // Items take 20 px rows down the area.
    public static class GUILayout
    {
        static Rect s_Area = new Rect(0, 0, Screen.width, Screen.height);
        static float s_fRow;

        public static void BeginArea(Rect area)
        {
            s_Area = area;
            s_fRow = 0;
        }
        public static void EndArea() => s_Area = new Rect(0, 0, Screen.width, Screen.height);
        /// <summary>
        /// The Begin and End calls for rows and columns, and FlexibleSpace, do nothing here, so
        /// items always stack in rows; Unity places a horizontal group's items side by side.
        /// </summary>
        public static void BeginHorizontal() { }
        public static void EndHorizontal() { }
        public static void BeginVertical() { }
        public static void EndVertical() { }
        public static void FlexibleSpace() { }
        public static void Label(string text) => Row("label " + text);
        public static bool Button(string text) => Row("button " + text);

        static bool Row(string line)
        {
            s_fRow += 20;
            return Draw(new Rect(0, s_fRow - 20, s_Area.width, 20), line);
        }

        internal static bool Draw(Rect position, string line)
        {
            var r = new Rect(s_Area.x + position.x, s_Area.y + position.y, position.width, position.height);
            Engine.Gui.Add(line + " " + r);
            float x = Engine.Mouse.x, y = Screen.height - Engine.Mouse.y;
            return Input.GetButtonDown("Movement") && x >= r.x && x < r.x + r.width && y >= r.y && y < r.y + r.height;
        }
    }
}
