/*
 * Tracks health per part of a warship: Awake collects the children named 1, 2, 3 and so on until a
 * number is missing, each starting at PartHp. TakeDamage lowers one part and, when it first
 * reaches zero, hides it and spawns a damage effect. It then reports the total health fraction
 * through UINotify; the first time the total reaches zero, it plays the explosion and opens the
 * victory view.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 战舰: 直接子节点 "1".."N" 为部件, 各有 PartHp 血量
/// </summary>
public class WarShip : MonoBehaviour
{
    public float PartHp = 100;

    private Transform[] parts;
    private float[] hps;
    private bool exploded;

    private void Awake()
    {
        List<Transform> list = new List<Transform>();
        // E.g. children 1, 2 and 4: finds 1 and 2 and stops at the missing 3.
        for (Transform t; (t = transform.Find((list.Count + 1).ToString())) != null;)
            list.Add(t);
        parts = list.ToArray();
        hps = new float[parts.Length];
        for (int i = 0; i < hps.Length; i++)
            hps[i] = PartHp;
    }

    public void TakeDamage(int part, int damageType, Vector3 dir)
    {
        float before = hps[part];
        // part is zero-based, so part 0 is the child named 1.
        hps[part] = Mathf.Max(0, before - DataManager.Get().DamageDatas[damageType].Damage);
        //部件损毁
        if (before > 0 && hps[part] <= 0)
        {
            Instantiate(GameManager.Get().DamageFx).transform.position = parts[part].position;
            parts[part].gameObject.SetActive(false);
        }

        float sum = 0;
        foreach (float hp in hps)
            sum += hp;
        UINotify.Get().SendNotification(UIEvent.UpdateWarShipHp, sum / (PartHp * hps.Length));

        //战舰爆炸, 只一次
        if (sum <= 0 && !exploded)
        {
            exploded = true;
            Instantiate(GameManager.Get().ExplosionFx).transform.position = transform.position;
            UIManager.Get().CreateView(UI_Type_Enum.E_Victory);
        }
    }

    public void DestroyWarShip()
    {
        Destroy(gameObject);
    }
}
