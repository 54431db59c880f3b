// Stand-in for Unity's UI, its events and BepInEx's plug-in base: the members the plug-in, the
// game stand-in and the start call.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public abstract class UnityEventBase
    {
        // Persistent calls, as the editor would set them.
        private readonly List<Object> targets = new List<Object>();
        private readonly List<string> methods = new List<string>();

        public int GetPersistentEventCount() { return targets.Count; }
        public Object GetPersistentTarget(int index) { return targets[index]; }
        public string GetPersistentMethodName(int index) { return methods[index]; }

        // Not Unity's, where the editor does this: how a screen adds a persistent call.
        public void AddPersistentCall(Object target, string method) { targets.Add(target); methods.Add(method); }

        internal UnityEventBase Copy(Func<Object, Object> remap)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType());
            for (int i = 0; i < targets.Count; i++) copy.AddPersistentCall(remap(targets[i]), methods[i]);
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }

        // The persistent calls first, then the listeners.
        public void Invoke()
        {
            for (int i = 0; i < GetPersistentEventCount(); i++)
            {
                Object target = GetPersistentTarget(i);
                if (target != null)
                    target.GetType().GetMethod(GetPersistentMethodName(i), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, null);
            }
            foreach (UnityAction call in listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventTrigger : MonoBehaviour { }
}

namespace UnityEngine.UI
{
    public struct Navigation
    {
        public enum Mode { Automatic, Explicit }
        public Mode mode;
        public Selectable selectOnUp, selectOnDown;
    }

    public class Selectable : MonoBehaviour
    {
        public Navigation navigation;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public abstract class LayoutGroup : MonoBehaviour { }

    public class VerticalLayoutGroup : LayoutGroup { }

    public class LayoutElement : MonoBehaviour
    {
        public float minWidth, minHeight, preferredWidth, preferredHeight;
    }

    public class Graphic : MonoBehaviour
    {
        public Color color = new Color(1, 1, 1, 1);
    }

    public class Image : Graphic { }

    // Properties, not fields: the plug-in finds them by reflection.
    public class Text : Graphic
    {
        public string text { get; set; }
        public int fontSize { get; set; } = 14;
    }
}

namespace BepInEx
{
    public abstract class BaseUnityPlugin : UnityEngine.MonoBehaviour { }

    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        /// <summary>
        /// The GUID is dropped and Version stays a string, while BepInEx's attribute keeps the GUID
        /// and parses Version into System.Version.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version) { this.Name = Name; this.Version = Version; }
        public string Name { get; private set; }
        public string Version { get; private set; }
    }
}
