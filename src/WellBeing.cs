/// <summary>
/// Two levels, Good and Bad, read through Stat_WellBeing.Factor.
/// </summary>
public enum WellBeing
{
    Good,
    Bad
}
