// Stand-in of Unity's input (Input, KeyCode, Touch, TouchPhase, Cursor), written for this project: no keyboard, mouse or
// screen here; the host feeds them (keys held for a time, the mouse, touches) and each frame turns that into Unity's answers.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityStandIn;

namespace UnityEngine
{
    /// <summary>
    /// Unity's KeyCode has many more keys, but only these exist here. So GetKey or GetKeyDown with
    /// the name of any other key throws, where Unity would answer.
    /// </summary>
    public enum KeyCode
    {
        None = 0,
        Space = 32,
        A = 97,
        D = 100,
        M = 109,
        S = 115,
        W = 119,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        F1 = 282,
        F2 = 283,
        LeftShift = 304,
        Mouse0 = 323,
        Mouse1 = 324
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    /// <summary>
    /// Unity's Touch also carries fingerId, tapCount, deltaTime and more, but this stub keeps only
    /// position, deltaPosition and phase.
    /// </summary>
    public struct Touch
    {
        public Vector2 position { get; set; }

        public Vector2 deltaPosition { get; set; }

        public TouchPhase phase { get; set; }
    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }

        public static bool visible { get; set; } = true;
    }

    public static class Input
    {
        // What the host holds: keys with the frames they stay down, the left button, where the mouse and the fingers go next.
        static readonly Dictionary<KeyCode, int> holds = new Dictionary<KeyCode, int>();
        static HashSet<KeyCode> down = new HashSet<KeyCode>(), before = new HashSet<KeyCode>();
        static bool leftButton;
        static Vector2 nextMouse, mouseDelta;
        static float nextScroll, scroll, horizontal, vertical;
        static readonly List<Vector2> fingers = new List<Vector2>();
        static Touch[] current = new Touch[0];

        public static Vector3 mousePosition { get; private set; }

        public static int touchCount => current.Length;

        public static Touch[] touches => (Touch[])current.Clone();

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= current.Length)
                throw new ArgumentException("Index out of bounds.");
            return current[index];
        }

        public static bool GetKey(KeyCode key) => down.Contains(key);

        public static bool GetKey(string name) => GetKey(Key(name));

        public static bool GetKeyDown(KeyCode key) => down.Contains(key) && !before.Contains(key);

        public static bool GetKeyDown(string name) => GetKeyDown(Key(name));

        /// <summary>
        /// Only the left button is fed by the host, so button 1 is down only when held through
        /// HoldKey(KeyCode.Mouse1). Button 2, Unity's middle button, maps to no key here and always
        /// gives false.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);

        // The axes of Unity's default Input Manager; the VR controllers' triggers and menu buttons have no device here.
        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Horizontal":
                    return horizontal;
                case "Vertical":
                    return vertical;
                case "Mouse X":
                    return mouseDelta.x * 0.1f;
                case "Mouse Y":
                    return mouseDelta.y * 0.1f;
                case "Mouse ScrollWheel":
                    return scroll * 0.1f;
                case "LIndexTrigger":
                case "RIndexTrigger":
                    return 0f;
                // Unity's default Input Manager also defines axes such as "Fire1" and "Jump",
                // which throw here.
                default:
                    throw new ArgumentException("Input Axis " + axisName + " is not setup.\n To change the input settings use: Edit -> Settings -> Input");
            }
        }

        /// <summary>
        /// Unity's default buttons such as "Jump", "Fire1" or "Submit" throw here. Only MenuL and
        /// MenuR are accepted, and they always read as not pressed.
        /// </summary>
        public static bool GetButtonDown(string buttonName)
        {
            if (buttonName == "MenuL" || buttonName == "MenuR")
                return false;
            throw new ArgumentException("Input Button " + buttonName + " is not setup.\n To change the input settings use: Edit -> Settings -> Input");
        }

        static KeyCode Key(string name)
        {
            foreach (KeyCode key in Enum.GetValues(typeof(KeyCode)))
                if (key != KeyCode.None && KeyName(key) == name)
                    return key;
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }

        // Unity's names of the keys ("left shift", "up", "mouse 0", "a", "f1").
        static string KeyName(KeyCode key)
        {
            switch (key)
            {
                case KeyCode.UpArrow:
                    return "up";
                case KeyCode.DownArrow:
                    return "down";
                case KeyCode.RightArrow:
                    return "right";
                case KeyCode.LeftArrow:
                    return "left";
                case KeyCode.LeftShift:
                    return "left shift";
                case KeyCode.Mouse0:
                case KeyCode.Mouse1:
                    return "mouse " + (key - KeyCode.Mouse0);
                default:
                    return key.ToString().ToLowerInvariant();
            }
        }

        // The host's side. Keys go down from the next frame on, for the given seconds (at least one frame).
        public static void HoldKey(KeyCode key, float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / Engine.FrameStep));
            holds[key] = Math.Max(frames, holds.GetValueOrDefault(key));
        }

        public static void MoveMouse(Vector2 position) => nextMouse = position;

        public static void SetMouseButton(bool pressed) => leftButton = pressed;

        public static void Scroll(float notches) => nextScroll += notches;

        // Fingers on the screen from the next frame on (none ends them); as on a phone, the first finger also drives the mouse.
        public static void SetTouches(params Vector2[] positions)
        {
            fingers.Clear();
            fingers.AddRange(positions);
            if (positions.Length > 0)
                nextMouse = positions[0];
            leftButton = positions.Length > 0;
        }

        internal static void NextFrame()
        {
            before = down;
            down = new HashSet<KeyCode>(holds.Keys);
            foreach (KeyCode key in holds.Keys.ToList())
                if (--holds[key] <= 0)
                    holds.Remove(key);
            if (leftButton)
                down.Add(KeyCode.Mouse0);
            mouseDelta = nextMouse - (Vector2)mousePosition;
            mousePosition = nextMouse;
            scroll = nextScroll;
            nextScroll = 0f;
            horizontal = Smooth(horizontal, Held(KeyCode.RightArrow, KeyCode.D) - Held(KeyCode.LeftArrow, KeyCode.A));
            vertical = Smooth(vertical, Held(KeyCode.UpArrow, KeyCode.W) - Held(KeyCode.DownArrow, KeyCode.S));
            List<Touch> next = new List<Touch>();
            for (int i = 0; i < Math.Max(fingers.Count, current.Length); i++)
            {
                bool was = i < current.Length && current[i].phase != TouchPhase.Ended;
                if (i < fingers.Count)
                {
                    Vector2 delta = was ? fingers[i] - current[i].position : new Vector2();
                    TouchPhase phase = !was ? TouchPhase.Began : delta.x == 0f && delta.y == 0f ? TouchPhase.Stationary : TouchPhase.Moved;
                    next.Add(new Touch { position = fingers[i], deltaPosition = delta, phase = phase });
                }
                else if (was)
                    next.Add(new Touch { position = current[i].position, phase = TouchPhase.Ended });
            }
            current = next.ToArray();
        }

        static int Held(KeyCode a, KeyCode b) => down.Contains(a) || down.Contains(b) ? 1 : 0;

        // The keyboard axes of the default Input Manager: sensitivity 3, gravity 3, dead 0.001, snap.
        static float Smooth(float value, int target)
        {
            float step = 3f * Engine.FrameStep;
            if (target != 0 && value * target < 0f)
                value = 0f;
            if (target > 0)
                value = Math.Min(1f, value + step);
            else if (target < 0)
                value = Math.Max(-1f, value - step);
            else
                value = value > 0f ? Math.Max(0f, value - step) : Math.Min(0f, value + step);
            return Math.Abs(value) < 0.001f ? 0f : value;
        }

        internal static void Reset()
        {
            holds.Clear();
            down.Clear();
            before.Clear();
            leftButton = false;
            nextMouse = mouseDelta = new Vector2();
            mousePosition = Vector3.zero;
            nextScroll = scroll = horizontal = vertical = 0f;
            fingers.Clear();
            current = new Touch[0];
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }
    }
}
