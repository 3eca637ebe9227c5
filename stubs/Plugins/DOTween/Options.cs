// Stand-in for DOTween: the plug-in option types named in TweenerCore.
namespace DG.Tweening.Plugins.Options
{
    public struct NoOptions
    {
    }

    public struct VectorOptions
    {
    }

    public struct FloatOptions
    {
    }
}
