// Stand-in for Unity's engine (UnityEngine): small enums and structs (HideFlags, KeyCode, RuntimePlatform, Resolution).
namespace UnityEngine
{
    public enum HideFlags
    {
        None = 0,
        HideAndDontSave = 61
    }

    public enum KeyCode
    {
        None = 0,
        Space = 32,
        B = 98,
        C = 99,
        P = 112
    }

    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        LinuxPlayer = 13
    }

    public struct Resolution
    {
    }
}
