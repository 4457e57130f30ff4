// Stand-in for Unity's engine (UnityEngine): small enums and structs (HideFlags, KeyCode, RuntimePlatform, Resolution).
namespace UnityEngine
{
    public enum HideFlags
    {
        HideAndDontSave = 61
    }

    public enum KeyCode
    {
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
