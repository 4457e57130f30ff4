// Stand-in for Unity's engine (UnityEngine): Input (the mouse set by the host), Cursor, Screen and QualitySettings.
using System;

namespace UnityEngine
{
    public static class Input
    {
        static readonly bool[] s_Held = new bool[7];
        static readonly int[] s_DownFrame = { -1, -1, -1, -1, -1, -1, -1 }, s_UpFrame = { -1, -1, -1, -1, -1, -1, -1 };

        public static Vector3 mousePosition { get; private set; }
        public static bool multiTouchEnabled { get; set; }

        /// <summary>True while the host holds the button down.</summary>
        public static bool GetMouseButton(int button) => (uint)button < 7 && s_Held[button];

        /// <summary>True only during the frame that follows the press.</summary>
        public static bool GetMouseButtonDown(int button) => (uint)button < 7 && s_DownFrame[button] == Time.frameCount;

        /// <summary>True only during the frame that follows the release.</summary>
        public static bool GetMouseButtonUp(int button) => (uint)button < 7 && s_UpFrame[button] == Time.frameCount;

        /// <summary>The host has no keyboard: no key is ever released.</summary>
        public static bool GetKeyUp(KeyCode key) => false;

        public static void SetMousePosition(Vector3 position) => mousePosition = position;

        /// <summary>Presses (down) or releases a mouse button before the next frame runs.</summary>
        public static void SetMouseButton(int button, bool down)
        {
            if ((uint)button < 7)
            {
                if (down != s_Held[button])
                {
                    (down ? s_DownFrame : s_UpFrame)[button] = Time.frameCount + 1;
                }
                s_Held[button] = down;
            }
        }

        internal static void Reset()
        {
            mousePosition = Vector3.zero;
            Array.Clear(s_Held);
            Array.Fill(s_DownFrame, -1);
            Array.Fill(s_UpFrame, -1);
            multiTouchEnabled = false;
        }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class QualitySettings
    {
        static int s_Level = 3;

        /// <summary>0 is the lowest level; the host sets it before building the scene.</summary>
        public static int GetQualityLevel() => s_Level;

        public static void SetQualityLevel(int index) => s_Level = Math.Max(0, index);
    }
}
