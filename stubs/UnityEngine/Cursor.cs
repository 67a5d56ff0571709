// Stand-in for UnityEngine's Cursor (keeps visibility and lock state).
namespace UnityEngine
{
    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }
}
