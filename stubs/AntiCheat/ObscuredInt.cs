// Working replacement for Anti-Cheat Toolkit's ObscuredInt (CodeStage.AntiCheat.ObscuredTypes): an int kept in memory XOR a random key.
namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>Stored XOR a key picked at random on every assignment; converts to and from int implicitly.</summary>
    public struct ObscuredInt
    {
        int key, hidden;

        public static implicit operator ObscuredInt(int value)
        {
            int key = System.Random.Shared.Next(1, int.MaxValue);
            return new ObscuredInt { key = key, hidden = value ^ key };
        }

        public static implicit operator int(ObscuredInt value) { return value.hidden ^ value.key; }

        public static ObscuredInt operator ++(ObscuredInt value) { return (int)value + 1; }

        public override string ToString() { return ((int)this).ToString(); }
    }
}
