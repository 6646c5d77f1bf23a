/*
 * Asset holding one weapon's settings: name, icon, price, effect prefab and how it is placed,
 * cooldown and damage per hit.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "damage", menuName = "DamageData")]
public class DamageData : ScriptableObject
{
    public string Name;
    public Sprite Icon;
    public int Price;                           //<= 0 免费
    public GameObject Fx;
    public DamageMode DamageMode;
    public float CD;                            //冷却(秒, > 0)
    public float Damage;                        //每次对部件的伤害
}
