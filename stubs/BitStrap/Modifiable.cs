// Working replacement for BitStrap's Modifiable<T> (BitStrap): a value with named modifiers folded into it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BitStrap
{
    /// <summary>ModifiedValue: the original folded with each modifier, in the order first set, by the aggregate function.</summary>
    [Serializable]
    public class Modifiable<T>
    {
        [SerializeField]
        T originalValue;

        readonly Func<T, T, T> aggregate;
        readonly List<KeyValuePair<string, T>> modifiers = new List<KeyValuePair<string, T>>();

        public Modifiable(T originalValue, Func<T, T, T> aggregate)
        {
            this.originalValue = originalValue;
            this.aggregate = aggregate;
        }

        public T OriginalValue
        {
            get { return originalValue; }
            set { originalValue = value; }
        }

        public T ModifiedValue { get { return modifiers.Aggregate(originalValue, (value, m) => aggregate(value, m.Value)); } }

        /// <summary>Sets, or replaces in its place, the modifier with this name.</summary>
        public void SetModifier(string name, T value)
        {
            int i = modifiers.FindIndex(m => m.Key == name);
            if (i < 0) modifiers.Add(new KeyValuePair<string, T>(name, value));
            else modifiers[i] = new KeyValuePair<string, T>(name, value);
        }

        public static implicit operator T(Modifiable<T> modifiable) { return modifiable.ModifiedValue; }
    }
}
