/// <summary>
/// The value is 3 less the engine's texture limit: High shows full-size textures.
/// </summary>
public enum TextureQuality
{
    VeryLow,
    Low,
    Medium,
    High
}
