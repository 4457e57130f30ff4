// Stand-in for Rewired (input device): plain stand-in; the host presses buttons and sets axes on player 0.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public enum ControllerType { Keyboard, Joystick }

    /// <summary>One source that currently drives an action (always the keyboard here).</summary>
    public struct InputActionSourceData
    {
        public ControllerType controllerType;
    }

    public static class ReInput
    {
        public static PlayerHelper players { get; private set; } = new PlayerHelper();

        static ReInput()
        {
            EngineHost.Resetting += () => players = new PlayerHelper();
        }

        public sealed class PlayerHelper
        {
            /// <summary>The real players (one: id 0), and the system player (no input) followed by them.</summary>
            public readonly List<Player> Players = new List<Player> { new Player() };
            public readonly List<Player> AllPlayers;

            internal PlayerHelper() { AllPlayers = new List<Player> { new Player(), Players[0] }; }

            public Player GetPlayer(int playerId) { return playerId == 0 ? Players[0] : null; }
        }
    }

    public sealed class Player
    {
        readonly HashSet<string> held = new HashSet<string>();
        readonly Dictionary<string, int> downFrame = new Dictionary<string, int>();
        readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public readonly ControllerHelper controllers = new ControllerHelper();

        public bool GetButton(string actionName) { return held.Contains(actionName); }

        /// <summary>True only in the frame after the host's press.</summary>
        public bool GetButtonDown(string actionName)
        {
            return downFrame.TryGetValue(actionName, out int frame) && frame == Time.frameCount;
        }

        public bool GetAnyButtonDown() { return downFrame.Values.Contains(Time.frameCount); }

        public float GetAxis(string actionName) { return axes.TryGetValue(actionName, out float value) ? value : 0f; }

        /// <summary>One keyboard source while the action is held or its axis is off zero, else none.</summary>
        public IList<InputActionSourceData> GetCurrentInputSources(string actionName)
        {
            var sources = new List<InputActionSourceData>();
            if (GetButton(actionName) || GetAxis(actionName) != 0f) sources.Add(new InputActionSourceData());
            return sources;
        }

        /// <summary>Host: holds or releases a button; a press is seen by GetButtonDown in the next frame that runs.</summary>
        public void SetButton(string actionName, bool isHeld)
        {
            if (isHeld && held.Add(actionName)) downFrame[actionName] = Time.frameCount + 1;
            if (!isHeld) held.Remove(actionName);
        }

        /// <summary>Host: sets an axis value, kept until set again.</summary>
        public void SetAxis(string actionName, float value) { axes[actionName] = value; }

        public sealed class ControllerHelper
        {
            public readonly List<Joystick> Joysticks = new List<Joystick>();

            /// <summary>Host: plugs a joystick into this player.</summary>
            public Joystick AddJoystick(bool supportsVibration)
            {
                Joystick joystick = new Joystick { supportsVibration = supportsVibration };
                Joysticks.Add(joystick);
                return joystick;
            }
        }
    }

    public sealed class Joystick
    {
        public bool supportsVibration { get; internal set; }

        /// <summary>Host: the last left value given to SetVibration.</summary>
        public float vibrationLeftMotor { get; private set; }

        public void SetVibration(float leftMotorValue, float rightMotorValue)
        {
            if (supportsVibration) vibrationLeftMotor = leftMotorValue;
        }
    }
}
