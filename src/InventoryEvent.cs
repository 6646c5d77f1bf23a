/*
 * Holds the notification name string for the inventory use-items event.
 */
using UnityEngine;

public static class InventoryEvent
{
    public static readonly string UseItems = "InventoryEvent.UseItems";
}
