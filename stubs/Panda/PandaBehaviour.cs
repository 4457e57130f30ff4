// Working replacement for Panda BT (Panda): the component that runs a behaviour-tree script on its GameObject.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Panda
{
    /// <summary>
    /// Ticks its tree once per Update while enabled. The tree comes from <see cref="Compile"/> if it
    /// was called, else from <see cref="scripts"/>. Task leaves are bound, on the first tick, to
    /// the [Task] members of the MonoBehaviours on this GameObject (this one included, which gives
    /// the built-in tasks Wait(seconds), Succeed and Fail). When the root tree ends it starts over
    /// on the next tick; disabling the component restarts the tree from the root.
    /// </summary>
    public class PandaBehaviour : MonoBehaviour
    {
        /// <summary>The state that a waiting task keeps in Task.item.</summary>
        public class WaitFloatInfo
        {
            public float elapsedTime;
        }

        public TextAsset[] scripts;

        // Kept as a serialized field so that a copy made by Instantiate compiles the same tree.
        [SerializeField]
        private string source;

        private BTProgram program;
        private bool bound;

        /// <summary>
        /// Parses a tree script now (a syntax error throws, naming the line) and uses it instead of
        /// <see cref="scripts"/>. Its tasks are bound on the next tick.
        /// </summary>
        public void Compile(string source)
        {
            program = BTProgram.Parse(new[] { source }, new[] { "source" });
            this.source = source;
            bound = false;
        }

        /// <summary>Runs the tree one step.</summary>
        public void Tick()
        {
            if (program == null)
            {
                program = Load();
                bound = false;
                if (program == null) return;
            }
            if (!bound)
            {
                program.Bind(GetComponents<MonoBehaviour>());
                bound = true;
            }
            program.Tick();
        }

        private BTProgram Load()
        {
            if (source != null)
            {
                return BTProgram.Parse(new[] { source }, new[] { "source" });
            }
            if (scripts == null) return null;
            List<string> texts = new List<string>();
            List<string> names = new List<string>();
            foreach (TextAsset script in scripts)
            {
                if (script == null) continue;
                texts.Add(script.text);
                names.Add(script.name);
            }
            if (texts.Count == 0) return null;
            return BTProgram.Parse(texts, names);
        }

        private void Update()
        {
            Tick();
        }

        private void OnDisable()
        {
            if (program != null) program.Restart();
        }

        [Task]
        private void Wait(float duration)
        {
            Task task = Task.current;
            WaitFloatInfo info = task.item as WaitFloatInfo;
            if (info == null)
            {
                info = new WaitFloatInfo();
                task.item = info;
            }
            if (task.isStarting)
            {
                info.elapsedTime = 0f;
            }
            else
            {
                info.elapsedTime += Time.deltaTime;
            }
            if (info.elapsedTime >= duration)
            {
                task.Succeed();
            }
        }

        [Task]
        private bool Succeed()
        {
            return true;
        }

        [Task]
        private bool Fail()
        {
            return false;
        }
    }
}
