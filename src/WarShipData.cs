using UnityEngine;

[CreateAssetMenu(fileName = "warship", menuName = "WarShipData")]
public class WarShipData : ScriptableObject
{
    public string Name;
    public Sprite Icon;
    public int Price;                           //<= 0 免费
    /// <summary>
    /// The prefab's direct children named "1" to "N" become the ship's parts.
    /// </summary>
    public WarShip Prefab;
}
