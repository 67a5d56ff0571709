/// <summary>
/// Tells players from enemies; Damage also takes it as the damage's type.
/// </summary>
public enum EntityType
{
    Player,
    Enemy
}
