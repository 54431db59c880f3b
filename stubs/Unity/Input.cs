// Stand-in for Unity's Input System: the members the plug-in and the start call. Player (in
// Engine.cs) presses buttons and moves the focus.
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public class InputSettings
    {
        public enum BackgroundBehavior { ResetAndDisableNonBackgroundDevices, IgnoreFocus }
        public BackgroundBehavior backgroundBehavior;
    }

    public class InputDevice
    {
        public bool enabled { get; internal set; } = true;
    }

    public class Gamepad : InputDevice
    {
        public static readonly List<Gamepad> all = new List<Gamepad>();
        public readonly ButtonControl selectButton = new ButtonControl();
    }

    public static class InputSystem
    {
        // The game may put new settings in place of these.
        public static InputSettings settings = new InputSettings();
        public static readonly List<InputDevice> devices = new List<InputDevice>();

        public static T AddDevice<T>() where T : InputDevice, new()
        {
            var device = new T();
            devices.Add(device);
            if (device is Gamepad) Gamepad.all.Add(device as Gamepad);
            return device;
        }

        public static void EnableDevice(InputDevice device) { device.enabled = true; }
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl
    {
        internal bool pressed;
        // True in the one frame after the press.
        public bool wasPressedThisFrame { get; private set; }
        internal void NextFrame() { wasPressedThisFrame = pressed; pressed = false; }
    }
}
