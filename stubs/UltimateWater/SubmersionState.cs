// Stand-in for Ultimate Water System's SubmersionState enum.
namespace UltimateWater
{
    public enum SubmersionState
    {
        None,
        Partial,
        Full
    }
}
