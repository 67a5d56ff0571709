/// <summary>
/// The local player's wellbeing and how much a bad one slows them.
/// </summary>
public static class Stat_WellBeing
{
    public static WellBeing Factor = WellBeing.Good;
    public static float groundSpeedMultiplier = 0.5f;
    public static float swimSpeedMultiplier = 0.5f;
}
