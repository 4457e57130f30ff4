// Working replacement for DOTween (DG.Tweening): the enums and delegates the game's tweens use.
namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        InQuad,
        OutQuad,
        InOutQuad,
        InExpo,
        OutExpo,
        InOutExpo,
    }

    public enum LoopType
    {
        Restart,
        Yoyo,
        Incremental,
    }

    public enum UpdateType
    {
        Normal,
        Late,
        Fixed,
    }

    public enum RotateMode
    {
        Fast,
        FastBeyond360,
        WorldAxisAdd,
        LocalAxisAdd,
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}
