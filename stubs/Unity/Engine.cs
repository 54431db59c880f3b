// Stand-in for the Unity engine's core: only the members that the plug-in, the game stand-in and
// the start call, behaving as Unity does where they count on it. Player is not Unity's: it is how
// the host plays frames and moves the window's focus.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.InputSystem;

namespace UnityEngine
{
    public enum FindObjectsSortMode { None }

#pragma warning disable CS0660, CS0661
    public class Object
    {
        private string objectName;
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        // Unity's rule: a destroyed object compares equal to null.
        private static bool Dead(Object o) { return (object)o == null || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            return (object)a == null || (object)b == null ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static Object FindAnyObjectByType(Type type)
        {
            foreach (Component c in Live(type)) return c;
            return null;
        }

        public static T[] FindObjectsByType<T>(FindObjectsSortMode mode) where T : Component
        {
            var found = new List<T>();
            foreach (Component c in Live(typeof(T))) found.Add((T)c);
            return found.ToArray();
        }

        // Components of the type on objects that are active in the hierarchy.
        internal static IEnumerable<Component> Live(Type type)
        {
            foreach (GameObject go in GameObject.all.ToArray())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components.ToArray())
                        if (type.IsInstanceOfType(c)) yield return c;
        }

        // Unity waits for the end of the frame; nothing here depends on that.
        public static void Destroy(Object o) { DestroyImmediate(o); }

        public static void DestroyImmediate(Object o)
        {
            if (o == null) return;
            o.destroyed = true;
            var go = o as GameObject;
            if ((object)go == null) { ((Component)o).gameObject.components.Remove((Component)o); return; }
            foreach (Transform child in go.transform) DestroyImmediate(child.gameObject);
            foreach (Component c in go.components) c.destroyed = true;
            go.transform.SetParent(null, false);
            GameObject.all.Remove(go);
        }

        // Copies a GameObject with its children and components. References into the copied tree
        // point to the copies; listeners added at run time aren't copied.
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            // Only a GameObject can be copied here: a Component original fails this cast, while
            // Unity copies that component's GameObject and returns the matching component. No
            // Awake runs on the copies, unlike Unity.
            GameObject copy = CopyTree((GameObject)(Object)original, map);
            foreach (KeyValuePair<Object, Object> pair in map)
                for (Type t = pair.Key.GetType(); t != typeof(Component) && t != typeof(GameObject); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic))
                        if (!f.IsNotSerialized) f.SetValue(pair.Value, CopyValue(f.GetValue(pair.Key), map));
            // worldPositionStays is ignored and localScale is left as it was, whereas Unity
            // adjusts the transform to keep its world placement.
            copy.transform.SetParent(parent, worldPositionStays);
            return (T)(Object)copy;
        }

        private static GameObject CopyTree(GameObject original, Dictionary<Object, Object> map)
        {
            // The copy keeps the original's name, where Unity appends "(Clone)".
            var copy = new GameObject(original.name, original.transform.GetType());
            copy.SetActive(original.activeSelf);
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (Component c in original.components)
            {
                if (c is Transform) continue;
                var made = (Component)Activator.CreateInstance(c.GetType());
                made.gameObject = copy;
                copy.components.Add(made);
                map[c] = made;
            }
            foreach (Transform child in original.transform) CopyTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            var o = value as Object;
            Object copy;
            if ((object)o != null) return map.TryGetValue(o, out copy) ? copy : o;
            var array = value as Array;
            if (array != null)
            {
                array = (Array)array.Clone();
                for (int i = 0; i < array.Length; i++) array.SetValue(CopyValue(array.GetValue(i), map), i);
                return array;
            }
            var ev = value as UnityEventBase;
            return ev == null ? value : ev.Copy(delegate (Object target) { return (Object)CopyValue(target, map); });
        }
    }
#pragma warning restore CS0660, CS0661

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            all.Add(this);
            // The Transform comes first, a RectTransform where one is asked for.
            transform = (Transform)Activator.CreateInstance(Array.IndexOf(components, typeof(RectTransform)) >= 0 ? typeof(RectTransform) : typeof(Transform));
            transform.gameObject = this;
            this.components.Add(transform);
            foreach (Type t in components)
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public Transform transform { get; private set; }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        /// <summary>
        /// Only the flag changes: unlike Unity, no OnEnable or OnDisable runs, and Awake is not
        /// called when an inactive object is first activated.
        /// </summary>
        public void SetActive(bool value) { active = value; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            // Unity would also call OnEnable here; this stub calls Awake alone.
            if (activeInHierarchy) Player.Call(c, "Awake");
            return c;
        }

        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

        public Component GetComponent(Type type) { return components.Find(type.IsInstanceOfType); }

        public Component[] GetComponents(Type type) { return components.FindAll(type.IsInstanceOfType).ToArray(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
        {
            return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => (T)c);
        }

        // The object's own components first, then its children's in order.
        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var found = new List<Component>();
            Collect(type, includeInactive, found);
            return found.ToArray();
        }

        private void Collect(Type type, bool includeInactive, List<Component> found)
        {
            if (!includeInactive && !activeInHierarchy) return;
            found.AddRange(GetComponents(type));
            foreach (Transform child in transform) child.gameObject.Collect(type, includeInactive, found);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public Component[] GetComponents(Type type) { return gameObject.GetComponents(type); }
        public T[] GetComponents<T>() where T : Component { return Array.ConvertAll(GetComponents(typeof(T)), c => (T)c); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return gameObject.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field, so setting it calls no OnEnable or OnDisable, as Unity's enabled property
        /// does.
        /// </summary>
        public bool enabled = true;
        public bool isActiveAndEnabled { get { return enabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour { }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] private Transform parentTransform;
        [NonSerialized] private readonly List<Transform> children = new List<Transform>();
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return parentTransform; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = p;
            if (p != null) p.children.Add(this);
        }

        public int GetSiblingIndex() { return parentTransform == null ? 0 : parentTransform.children.IndexOf(this); }

        public void SetSiblingIndex(int index)
        {
            if (parentTransform == null) return;
            parentTransform.children.Remove(this);
            parentTransform.children.Insert(index, this);
        }

        /// <summary>
        /// Only direct children are matched, by exact name; Unity's Find also takes a
        /// slash-separated path.
        /// </summary>
        public Transform Find(string n) { return children.Find(c => c.name == n); }

        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; t != null; t = t.parent) if (t == p) return true;
            return false;
        }
    }

    // No layout runs here: these are plain values.
    public class RectTransform : Transform
    {
        public Rect rect;
        public Vector2 anchoredPosition, anchorMin, anchorMax;
    }

    public struct Rect { public Vector2 size; }

    public struct Vector2
    {
        public float x, y;
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", x, y); }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 operator *(Vector3 v, float f) { return new Vector3(v.x * f, v.y * f, v.z * f); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z); }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
    }

    public static class Time
    {
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        /// <summary>
        /// Both clocks move by a fixed step on each Player.Frame and never with real time, unlike
        /// Unity's realtimeSinceStartup.
        /// </summary>
        internal static void Advance(float step) { unscaledTime += step; realtimeSinceStartup += step; }
    }

    public static class Application
    {
        public static bool runInBackground;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
    }

    // Not Unity's: what the host does in its place.
    public static class Player
    {
        public const float Step = 1f / 60;
        private static bool focused = true;

        private static bool IgnoresFocus
        {
            get { return InputSystem.InputSystem.settings.backgroundBehavior == InputSettings.BackgroundBehavior.IgnoreFocus; }
        }

        // Losing focus while the Input System doesn't ignore it turns the pads off; focus coming
        // back turns them on.
        public static void SetFocus(bool on)
        {
            focused = on;
            if (on || !IgnoresFocus)
                foreach (Gamepad pad in Gamepad.all) pad.enabled = on;
        }

        // A press that the Input System wouldn't see is lost.
        public static void PressView(Gamepad pad)
        {
            if (pad.enabled && (focused || IgnoresFocus))
                pad.selectButton.pressed = true;
        }

        public static void Frame()
        {
            Time.Advance(Step);
            foreach (Gamepad pad in Gamepad.all) pad.selectButton.NextFrame();
            // Unity stops the player loop while unfocused unless it may run in the background.
            if (!focused && !Application.runInBackground) return;
            // Start is never called before the first Update here, unlike Unity.
            foreach (Component c in Object.Live(typeof(MonoBehaviour)))
                if (((Behaviour)c).enabled && !c.destroyed) Call(c, "Update");
        }

        internal static void Call(Component c, string method)
        {
            MethodInfo m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m != null) m.Invoke(c, null);
        }
    }
}
