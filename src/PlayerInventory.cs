/// <summary>
/// An inventory subtype for the player that adds nothing of its own.
/// </summary>
public class PlayerInventory : Inventory
{
}
