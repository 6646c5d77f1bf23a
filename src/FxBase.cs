/*
 * Times an effect: each Update adds deltaTime, and once delay seconds have passed it runs onDelay
 * once and stops. After Fly, the object moves in a straight line from start to end over the delay.
 * Hiding clears the callback and marks it done, so a hidden effect never fires, then destroys or
 * deactivates the object.
 */
using System;
using UnityEngine;

/// <summary>
/// 特效: 生成 delay 秒后执行一次 onDelay; Fly 模式在 delay 内从起点飞到命中点
/// </summary>
public class FxBase : MonoBehaviour
{
    public float delay;
    public Action onDelay;

    private float timer;
    private bool done;
    private bool fly;
    private Vector3 from, to;

    public void Fly(Vector3 start, Vector3 end)
    {
        fly = true;
        from = start;
        to = end;
        transform.position = start;
    }

    protected virtual void Update()
    {
        if (done)
            return;
        timer += Time.deltaTime;
        if (fly)
            transform.position = timer < delay ? Vector3.Lerp(from, to, timer / delay) : to;
        if (timer < delay)
            return;
        done = true;
        onDelay?.Invoke();
        onDelay = null;
    }

    public virtual void OnHide(bool destroy)
    {
        OnHideImmediate(destroy);
    }

    public virtual void OnHideImmediate(bool destroy)
    {
        onDelay = null;
        done = true;
        if (destroy)
            Destroy(gameObject);
        else
            gameObject.SetActive(false);
    }
}
