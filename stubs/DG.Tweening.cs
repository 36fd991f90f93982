// Stand-in for the DOTween library: the scripts only import the namespace.
namespace DG.Tweening
{
    internal static class Marker { }
}
