/// <summary>
/// Whether the world is played normally or in creative mode.
/// </summary>
public enum GameMode
{
    Normal,
    Creative
}
