/*
 * Deals repeated damage while aimed: UpdateDamage must be called every frame to keep it going,
 * because each Update clears the aim flag. Aimed time adds up in loopTimer, and every loopTime
 * seconds it damages that part of the WarShip on its parent with the current damage type, then
 * runs onLoop.
 */
using System;
using UnityEngine;

/// <summary>
/// 持续伤害特效: 每帧 UpdateDamage 瞄准时, 每 loopTime 秒伤害一次所在战舰的部件
/// </summary>
public class FxDamageLasting : FxBase
{
    public float loopTime;
    public Action onLoop;

    private int part;
    private Vector3 dir;
    private bool aimed;
    private float loopTimer;

    public void UpdateDamage(int part, Vector3 dir, Vector3 point, Vector3 from)
    {
        this.part = part;
        this.dir = dir;
        transform.position = point;
        aimed = true;
    }

    protected override void Update()
    {
        base.Update();
        if (!aimed)
            return;
        aimed = false;
        loopTimer += Time.deltaTime;
        if (loopTimer < loopTime)
            return;
        loopTimer -= loopTime;
        // FxManager 把它挂在战舰下
        transform.parent.GetComponent<WarShip>().TakeDamage(part, GameManager.Get().CurrentDamageType, dir);
        onLoop?.Invoke();
    }
}
