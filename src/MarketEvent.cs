/*
 * Holds the notification name string for the market open-buy event.
 */
using UnityEngine;

public static class MarketEvent
{
    public static readonly string OpenBuy = "MarketEvent.OpenBuy";
}
