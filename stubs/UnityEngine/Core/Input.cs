// Stand-in for Unity's engine (UnityEngine): Input (mouse and keys set by the host), Cursor, Screen and QualitySettings.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private const int MouseButtons = 7;
        private static Vector3 s_MousePosition;
        private static readonly bool[] s_MouseHeld = new bool[MouseButtons];
        private static readonly int[] s_MouseDownFrame = NewFrames();
        private static readonly Dictionary<KeyCode, int> s_KeyUpFrame = new Dictionary<KeyCode, int>();

        private static int[] NewFrames()
        {
            int[] frames = new int[MouseButtons];
            for (int i = 0; i < frames.Length; i++)
            {
                frames[i] = -1;
            }
            return frames;
        }

        public static Vector3 mousePosition
        {
            get { return s_MousePosition; }
        }

        public static bool multiTouchEnabled { get; set; }

        /// <summary>True while the host holds the button down.</summary>
        public static bool GetMouseButton(int button)
        {
            return button >= 0 && button < MouseButtons && s_MouseHeld[button];
        }

        /// <summary>True only during the frame that follows the press.</summary>
        public static bool GetMouseButtonDown(int button)
        {
            return button >= 0 && button < MouseButtons && s_MouseDownFrame[button] == Time.frameCount;
        }

        /// <summary>True only during the frame that follows the release.</summary>
        public static bool GetKeyUp(KeyCode key)
        {
            int frame;
            return s_KeyUpFrame.TryGetValue(key, out frame) && frame == Time.frameCount;
        }

        // ----- Host side -----

        public static void SetMousePosition(Vector3 position)
        {
            s_MousePosition = position;
        }

        /// <summary>Presses (down) or releases a mouse button before the next frame runs.</summary>
        public static void SetMouseButton(int button, bool down)
        {
            if (button < 0 || button >= MouseButtons)
            {
                return;
            }
            if (down && !s_MouseHeld[button])
            {
                s_MouseDownFrame[button] = Time.frameCount + 1;
            }
            s_MouseHeld[button] = down;
        }

        /// <summary>Presses (down) or releases a key before the next frame runs.</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            if (!down)
            {
                s_KeyUpFrame[key] = Time.frameCount + 1;
            }
        }

        internal static void ResetState()
        {
            s_MousePosition = Vector3.zero;
            for (int i = 0; i < MouseButtons; i++)
            {
                s_MouseHeld[i] = false;
                s_MouseDownFrame[i] = -1;
            }
            s_KeyUpFrame.Clear();
            multiTouchEnabled = false;
        }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public static class Screen
    {
        /// <summary>Screen size in pixels; the host may change it.</summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public static class QualitySettings
    {
        private static int s_Level = 3;

        /// <summary>0 is the lowest level; the host sets it before building the scene.</summary>
        public static int GetQualityLevel()
        {
            return s_Level;
        }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
        {
            s_Level = index < 0 ? 0 : index;
        }
    }
}
