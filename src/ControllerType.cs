/// <summary>
/// Whether a person controller walks on ground or swims in water.
/// </summary>
public enum ControllerType
{
    Ground,
    Water
}
