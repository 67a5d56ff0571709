/// <summary>
/// Lists the player animation cues; its one value is the jump trigger.
/// </summary>
public enum PlayerAnimation
{
    Trigger_Jump
}
