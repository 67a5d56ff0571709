// Stand-in for UnityEngine's CursorLockMode enum.
namespace UnityEngine
{
    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }
}
