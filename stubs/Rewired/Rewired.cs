// Stand-in for Rewired (input device): plain stand-in; the host presses buttons and sets axes on player 0.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public enum ControllerType
    {
        Keyboard,
        Mouse,
        Joystick,
        Custom
    }

    /// <summary>One source that currently drives an action.</summary>
    public struct InputActionSourceData
    {
        private readonly ControllerType type;

        public InputActionSourceData(ControllerType type)
        {
            this.type = type;
        }

        public ControllerType controllerType
        {
            get { return type; }
        }
    }

    public static class ReInput
    {
        private static PlayerHelper helper = new PlayerHelper();

        static ReInput()
        {
            EngineHost.Resetting += () => helper = new PlayerHelper();
        }

        public static PlayerHelper players
        {
            get { return helper; }
        }

        public sealed class PlayerHelper
        {
            private readonly List<Player> players = new List<Player>();
            private readonly List<Player> allPlayers = new List<Player>();

            internal PlayerHelper()
            {
                players.Add(new Player(0, "Player0"));
                allPlayers.Add(new Player(9999999, "System"));
                allPlayers.AddRange(players);
            }

            /// <summary>The real players (one: id 0).</summary>
            public IList<Player> Players
            {
                get { return players.AsReadOnly(); }
            }

            /// <summary>The system player (which has no input) followed by the real players.</summary>
            public IList<Player> AllPlayers
            {
                get { return allPlayers.AsReadOnly(); }
            }

            public Player GetPlayer(int playerId)
            {
                for (int i = 0; i < allPlayers.Count; i++)
                {
                    if (allPlayers[i].id == playerId)
                    {
                        return allPlayers[i];
                    }
                }
                return null;
            }
        }
    }

    public sealed class Player
    {
        private readonly Dictionary<string, bool> held = new Dictionary<string, bool>();
        private readonly Dictionary<string, int> downFrame = new Dictionary<string, int>();
        private readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private ControllerType source = ControllerType.Keyboard;

        internal Player(int id, string name)
        {
            this.id = id;
            this.name = name;
            controllers = new ControllerHelper();
        }

        public int id { get; private set; }

        public string name { get; private set; }

        public ControllerHelper controllers { get; private set; }

        public bool GetButton(string actionName)
        {
            bool value;
            return actionName != null && held.TryGetValue(actionName, out value) && value;
        }

        /// <summary>True only in the frame that the press was set before.</summary>
        public bool GetButtonDown(string actionName)
        {
            int frame;
            return actionName != null && downFrame.TryGetValue(actionName, out frame) && frame == Time.frameCount;
        }

        public bool GetAnyButtonDown()
        {
            foreach (int frame in downFrame.Values)
            {
                if (frame == Time.frameCount)
                {
                    return true;
                }
            }
            return false;
        }

        public float GetAxis(string actionName)
        {
            float value;
            return actionName != null && axes.TryGetValue(actionName, out value) ? value : 0f;
        }

        /// <summary>The sources driving the action now: one (the host's current source) while the
        /// action is held or its axis is off zero, else none.</summary>
        public IList<InputActionSourceData> GetCurrentInputSources(string actionName)
        {
            List<InputActionSourceData> sources = new List<InputActionSourceData>();
            if (GetButton(actionName) || GetAxis(actionName) != 0f)
            {
                sources.Add(new InputActionSourceData(source));
            }
            return sources;
        }

        /// <summary>Host: holds or releases a button action. A press is seen by GetButtonDown in
        /// the next frame that runs.</summary>
        public void SetButton(string actionName, bool isHeld)
        {
            if (isHeld && !GetButton(actionName))
            {
                downFrame[actionName] = Time.frameCount + 1;
            }
            held[actionName] = isHeld;
        }

        /// <summary>Host: sets an axis value, kept until set again.</summary>
        public void SetAxis(string actionName, float value)
        {
            axes[actionName] = value;
        }

        /// <summary>Host: the controller type reported by GetCurrentInputSources.</summary>
        public void SetInputSource(ControllerType type)
        {
            source = type;
        }

        public sealed class ControllerHelper
        {
            private readonly List<Joystick> joysticks = new List<Joystick>();

            internal ControllerHelper()
            {
            }

            public IList<Joystick> Joysticks
            {
                get { return joysticks.AsReadOnly(); }
            }

            /// <summary>Host: plugs a joystick into this player.</summary>
            public Joystick AddJoystick(bool supportsVibration)
            {
                Joystick joystick = new Joystick(supportsVibration);
                joysticks.Add(joystick);
                return joystick;
            }
        }
    }

    public sealed class Joystick
    {
        internal Joystick(bool supportsVibration)
        {
            this.supportsVibration = supportsVibration;
        }

        public bool supportsVibration { get; private set; }

        /// <summary>The last values given to SetVibration.</summary>
        public float vibrationLeftMotor { get; private set; }

        public float vibrationRightMotor { get; private set; }

        public void SetVibration(float leftMotorValue, float rightMotorValue)
        {
            if (!supportsVibration)
            {
                return;
            }
            vibrationLeftMotor = leftMotorValue;
            vibrationRightMotor = rightMotorValue;
        }
    }
}
