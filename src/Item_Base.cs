using UnityEngine;

/// <summary>
/// An item of the game; a buildable item has the block it places.
/// </summary>
public class Item_Base : ScriptableObject
{
    public int UniqueIndex;
    public Block blockPrefab;
}
