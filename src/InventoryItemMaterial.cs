/*
 * Material item that adds only a buy price to the base inventory item.
 */
using UnityEngine;

public class InventoryItemMaterial : InventoryItem 
{
    public int _hcBuyPrice;
}
