/*
 * Holds an inventory set in the editor and hands it out through GetInventoryReference.
 */
using UnityEngine;

public class Storage_Small : MonoBehaviour
{
    [SerializeField] private Inventory inventory;

    public Inventory GetInventoryReference()
    {
        return inventory;
    }
}
