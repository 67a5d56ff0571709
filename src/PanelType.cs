/// <summary>
/// Names the two panel kinds: the heads-up display and the pause menu.
/// </summary>
public enum PanelType
{
    HUD,
    PauseMenu
}
