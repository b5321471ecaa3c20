/*
 * Inventory item asset with a display name, icon and quantity.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Item", menuName = "InventoryItem")]
public class ScriptableItem : ScriptableObject
{
    /// <summary>
    /// new hides Object.name with this serialized field.
    /// </summary>
    public new string name;
    public Sprite icon;
    public int quantity;
}
