// Stand-in for UnityEngine's ShadowQuality enum.
namespace UnityEngine
{
    public enum ShadowQuality
    {
        Disable,
        HardOnly,
        All
    }
}
