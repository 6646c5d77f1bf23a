/*
 * Creates effect objects from a prefab that must carry an FxBase: loose at the hit point, or in
 * Fly mode starting at point + dir and moving to the point, or parented under a warship at the
 * point.
 */
using UnityEngine;

/// <summary>
/// Point: 在命中点播放; Fly: 从命中点 + dir 出发, delay 结束时到达命中点
/// </summary>
public enum DamageMode
{
    Point,
    Fly
}

public class FxManager : Singleton<FxManager>
{
    public FxBase SpawnFx(GameObject fx, DamageMode mode, Vector3 point, Vector3 dir)
    {
        FxBase fxBase = Object.Instantiate(fx).GetComponent<FxBase>();
        if (mode == DamageMode.Fly)
            fxBase.Fly(point + dir, point);
        else
            fxBase.transform.position = point;
        return fxBase;
    }

    // 挂在战舰下
    public FxBase SpawnFx(GameObject fx, Vector3 point, WarShip warship)
    {
        FxBase fxBase = Object.Instantiate(fx, warship.transform).GetComponent<FxBase>();
        fxBase.transform.position = point;
        return fxBase;
    }
}
