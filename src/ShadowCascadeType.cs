/// <summary>
/// The value is the engine's shadow cascade count.
/// </summary>
public enum ShadowCascadeType
{
    NoCascades = 0,
    TwoCascades = 2,
    FourCascades = 4
}
