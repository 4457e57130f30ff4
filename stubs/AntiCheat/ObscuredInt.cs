// Working replacement for Anti-Cheat Toolkit's ObscuredInt (CodeStage.AntiCheat.ObscuredTypes): an int kept in memory XOR a random key.
using System;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>An int whose value is stored XOR a key picked at random on every assignment.
    /// It converts to and from int implicitly, so arithmetic runs on plain ints.</summary>
    [Serializable]
    public struct ObscuredInt : IEquatable<ObscuredInt>
    {
        [SerializeField]
        private int cryptoKey;
        [SerializeField]
        private int hiddenValue;

        private ObscuredInt(int value)
        {
            cryptoKey = NewKey();
            hiddenValue = value ^ cryptoKey;
        }

        private int Value
        {
            get { return hiddenValue ^ cryptoKey; }
        }

        private static int NewKey()
        {
            int key;
            do
            {
                key = System.Random.Shared.Next(int.MinValue, int.MaxValue);
            }
            while (key == 0);
            return key;
        }

        public static implicit operator ObscuredInt(int value)
        {
            return new ObscuredInt(value);
        }

        public static implicit operator int(ObscuredInt value)
        {
            return value.Value;
        }

        public static ObscuredInt operator ++(ObscuredInt input)
        {
            return new ObscuredInt(unchecked(input.Value + 1));
        }

        public static ObscuredInt operator --(ObscuredInt input)
        {
            return new ObscuredInt(unchecked(input.Value - 1));
        }

        public bool Equals(ObscuredInt other)
        {
            return Value == other.Value;
        }

        public override bool Equals(object obj)
        {
            return obj is ObscuredInt && Equals((ObscuredInt)obj);
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        public override string ToString()
        {
            return Value.ToString();
        }
    }
}
