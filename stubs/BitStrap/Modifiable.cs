// Working replacement for BitStrap's Modifiable<T> (BitStrap): a value with named modifiers folded into it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BitStrap
{
    /// <summary>An original value plus named modifiers. ModifiedValue is the original combined
    /// with each modifier, in the order the modifiers were first set, by the aggregate function.</summary>
    [Serializable]
    public class Modifiable<T>
    {
        [SerializeField]
        private T originalValue;

        private Func<T, T, T> aggregate;
        private List<KeyValuePair<string, T>> modifiers;

        // For a serializer that builds a copy without the constructor's arguments: such a copy
        // has no aggregate function until one is given, so it can hold modifiers but not fold them.
        private Modifiable()
        {
            modifiers = new List<KeyValuePair<string, T>>();
        }

        public Modifiable(T originalValue, Func<T, T, T> aggregate)
        {
            this.originalValue = originalValue;
            this.aggregate = aggregate;
            modifiers = new List<KeyValuePair<string, T>>();
        }

        public T OriginalValue
        {
            get { return originalValue; }
            set { originalValue = value; }
        }

        public T ModifiedValue
        {
            get
            {
                T value = originalValue;
                if (modifiers == null)
                {
                    return value;
                }
                foreach (KeyValuePair<string, T> modifier in modifiers)
                {
                    if (aggregate == null)
                    {
                        throw new InvalidOperationException("Modifiable<" + typeof(T).Name + "> has modifiers but no aggregate function.");
                    }
                    value = aggregate(value, modifier.Value);
                }
                return value;
            }
        }

        /// <summary>Sets (or replaces, keeping its place) the modifier with this name.</summary>
        public void SetModifier(string name, T value)
        {
            if (modifiers == null)
            {
                modifiers = new List<KeyValuePair<string, T>>();
            }
            for (int i = 0; i < modifiers.Count; i++)
            {
                if (modifiers[i].Key == name)
                {
                    modifiers[i] = new KeyValuePair<string, T>(name, value);
                    return;
                }
            }
            modifiers.Add(new KeyValuePair<string, T>(name, value));
        }

        public void RemoveModifier(string name)
        {
            if (modifiers != null)
            {
                modifiers.RemoveAll(m => m.Key == name);
            }
        }

        public static implicit operator T(Modifiable<T> modifiable)
        {
            return modifiable.ModifiedValue;
        }
    }
}
