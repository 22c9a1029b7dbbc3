using UnityEngine;

/// <summary>
/// An item's icon in the inventory bar.
/// </summary>
public class InventoryItem : MonoBehaviour
{
    public string type;
}
