using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the players have researched, by item index; shared by the whole world.
/// </summary>
public class Inventory_ResearchTable : MonoBehaviour
{
    public List<int> researchedItems = new List<int>();

    private void Awake()
    {
        ComponentManager<Inventory_ResearchTable>.Value = this;
    }
}
