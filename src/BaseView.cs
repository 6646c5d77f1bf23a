/*
 * Base for UI views that UIManager creates and removes. Creation runs OnPreCreateView, which
 * binds, caches the Canvas, CanvasGroup and child DOTweenAnimation, and marks the view showing. It
 * then runs OnInit, which starts the OnDelayInit coroutine. Closing goes through Destroy: it calls
 * OnClose, then waits for a backward DOTween play, waits for a timed Invoke, or removes the view
 * at once. Each of these paths ends in UIManager.RemoveView followed by OnCloseAction. ShowView,
 * CloseView and HideView change visibility only through the CanvasGroup and the component's
 * enabled flag, and the GetChild helpers wrap Nova.Util lookups for subclass wiring.
 */
using System;
using System.Collections;
using DG.Tweening;
using Nova;
using UnityEngine;

public abstract class BaseView : MonoBehaviour
{
    #region 变量

    /// <summary>
    /// Assigned only in OnPreCreateView from the value the caller passes in.
    /// </summary>
    public int LoaderId { get; private set; }
    public Action OnCloseAction { get; set; }

    /// <summary>
    /// Set true on creation and in ShowView, false in CloseView; HideView leaves it unchanged, so a
    /// hidden view still reads as showing.
    /// </summary>
    public bool isShowing { get; set; }

    /// <summary>
    /// Makes Destroy run at most once until OnReOpen clears it again for a reused view.
    /// </summary>
    public bool isDestroy { get; set; }

    /// <summary>
    /// Stays null unless a subclass calls RegisterAction, usually from its ViewBind override.
    /// </summary>
    protected BaseViewAction _ViewAction;

    protected Canvas canvas;
    protected CanvasGroup canvasGroup;

    /// <summary>
    /// Id passed to DOTween.Restart and PlayBackwards; nothing in this class assigns it, and
    /// OnReOpen skips the restart while it is null or empty.
    /// </summary>
    protected string doTweenId;
    protected DOTweenAnimation doTween;

    /// <summary>
    /// When true and no rewind-capable tween exists, Destroy postpones removal by
    /// closeAnimationLength seconds.
    /// </summary>
    protected bool useAnimator = false;
    protected float closeAnimationLength = 0f;

    #endregion

    public virtual void OnPreCreateView(int loaderId)
    {
        LoaderId = loaderId;
        // ViewBind runs before canvas, canvasGroup and doTween are cached, so an override must not
        // depend on those fields yet.
        ViewBind();
        doTween = GetComponentInChildren<DOTweenAnimation>();
        isShowing = true;
        isDestroy = false;
        canvas = GetComponent<Canvas>();
        if (canvas)
        {
            canvas.worldCamera = Singleton<UIManager>.Get().UICamera;
        }
        // ShowView, CloseView and HideView dereference this field, so those calls need a
        // CanvasGroup on the same GameObject.
        canvasGroup = GetComponent<CanvasGroup>();
    }

    /// <summary>
    /// 界面创建时调用，用于子类重写
    /// </summary>
    public virtual void OnCreateView(int loaderId)
    {
        // Caching happens before OnInit so that OnInit overrides can use the cached components.
        OnPreCreateView(loaderId);
        OnInit();
    }

    protected virtual void ViewBind()
    {
    }

    protected void RegisterAction(string actionName)
    {
        _ViewAction = Singleton<UIManager>.Get().UIViewActionRegister.RegisterViewComponent(actionName, this);
    }

    /// <summary>
    /// 界面刷新，延迟初始化
    /// </summary>
    protected virtual void OnInit()
    {
        // StartCoroutine needs the GameObject to be active; the overridable work in OnDelayInit
        // starts on this frame and continues after its first yield.
        StartCoroutine(OnDelayInit());
    }

    /// <summary>
    /// 界面再次打开时调用
    /// </summary>
    public virtual void OnReOpen()
    {
        OnInit();
        isDestroy = false;
        // A previous Destroy may have left a removal listener on onRewind; clearing it keeps the
        // restarted tween from removing the reopened view when it later rewinds.
        if (doTween && doTween.hasOnRewind && doTween.onRewind != null) //执行退场动画的时候
        {
            doTween.onRewind.RemoveAllListeners();
        }
        if (!string.IsNullOrEmpty(doTweenId))
        {
            DOTween.Restart(doTweenId);
        }
    }

    /// <summary>
    /// 界面被关闭时调用
    /// </summary>
    public virtual void OnClose()
    {
    }

    protected virtual IEnumerator OnDelayInit()
    {
        // The base version only waits one frame.
        yield return null;
    }

    /// <summary>
    /// Calls OnClose and removes the view with pooling requested, without checking or setting
    /// isDestroy and without any close animation.
    /// </summary>
    public virtual void PreDestroy()
    {
        OnClose();
        DestroyEvent();
    }
    public virtual void Destroy(bool isPushInPool = true, bool requaireCloseSfx = true)
    {
        if (isDestroy)
        {
            return;
        }
        isDestroy = true;
        OnClose();

        // The listener is attached before PlayBackwards so that removal happens only when the
        // backward play finishes rewinding; OnReOpen and OnHide strip such listeners.
        if (doTween && doTween.hasOnRewind && doTween.onRewind != null)
        {
            doTween.onRewind.AddListener(() =>
            {
                DestroyEvent(isPushInPool);
            });
            DOTween.PlayBackwards(doTweenId);
        }
        else if (useAnimator)
        {
            // Invoked by method name, and DestroyEventByAnimator passes true to RemoveView
            // whatever isPushInPool was.
            Invoke("DestroyEventByAnimator", closeAnimationLength);
        }
        else
        {
            DestroyEvent(isPushInPool);
        }
    }

    public virtual void DestroyImmediate()
    {
        // Skips OnClose, the isDestroy guard and any animation, and asks RemoveView not to pool
        // the view.
        DestroyEvent(false);
    }
    protected void DestroyEventByAnimator() //实际销毁 为播放动画调用
    {
        Singleton<UIManager>.Get().RemoveView(this, true);
        OnCloseAction?.Invoke();
    }
    protected virtual void DestroyEvent(bool isPushInPool = true) //实际销毁
    {
        // The view is removed first and the close callback fires afterwards.
        Singleton<UIManager>.Get().RemoveView(this,isPushInPool);
        OnCloseAction?.Invoke();
    }

    /// <summary>
    /// 从隐藏状态重新显示界面时调用
    /// </summary>
    public virtual void OnReShow()
    {
        DOTween.Restart(doTweenId);
    }

    /// <summary>
    /// 隐藏界面(隐藏状态)时调用
    /// </summary>
    public virtual void OnHide()
    {
        // Clears rewind listeners first so that playing backwards only hides the view rather than
        // triggering a removal queued by Destroy.
        if (doTween && doTween.hasOnRewind && doTween.onRewind != null) //执行退场动画的时候
        {
            doTween.onRewind.RemoveAllListeners();
        }
        DOTween.PlayBackwards(doTweenId);
    }

    /// <summary>
    /// 显示窗体
    /// </summary>
    public virtual void ShowView()
    {
        isShowing = true;

        canvasGroup.alpha = 1f;
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
        enabled = true;
    }

    /// <summary>
    /// 关闭窗体，退出状态
    /// </summary>
    public virtual void CloseView()
    {
        isShowing = false;

        canvasGroup.alpha = 0f;
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
        enabled = false;
    }

    /// <summary>
    /// 隐藏窗体，但不退出状态，只能被关闭状态覆盖
    /// </summary>
    public virtual void HideView()
    {
        // Same as CloseView except that isShowing is left untouched.
        canvasGroup.alpha = 0f;
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
        enabled = false;
    }

    // 查找包括自己 + 所有的子节点
    public GameObject GetChild(string controlName, GameObject parent, bool isDirectChild = false)
    {
        // isDirectChild false uses GetObjectExactMatch from parent; true uses GetDirectChildObject
        // with its third argument set to true.
        if (!isDirectChild)
            return Nova.Util.GetObjectExactMatch(parent, controlName);
        return Nova.Util.GetDirectChildObject(parent, controlName, true);
    }

    public GameObject GetChild(string controlName, Transform parent, bool isDirectChild = false)
    {
        // parent is dereferenced through parent.gameObject, so a null Transform throws here.
        if (!isDirectChild)
            return Nova.Util.GetObjectExactMatch(parent.gameObject, controlName);
        return Nova.Util.GetDirectChildObject(parent.gameObject, controlName, true);
    }

    public GameObject GetChild(string controlName, bool isDirectChild = false)
    {
        // With no parent given, the search starts at this view's own GameObject.
        if (!isDirectChild)
            return Nova.Util.GetObjectExactMatch(gameObject, controlName);
        return Nova.Util.GetDirectChildObject(gameObject, controlName, true);
    }

    public T GetChildComponent<T>(string controlName, GameObject parent, bool isDirectChild = false)
    {
        if (!isDirectChild)
        {
            GameObject go = Nova.Util.GetObjectExactMatch(parent, controlName);
            // A failed lookup yields default(T) instead of calling GetComponent on null.
            if (go == null)
                return default(T);
            return go.GetComponent<T>();
        }

        GameObject go1 = Nova.Util.GetDirectChildObject(parent, controlName, true);
        if (go1 == null)
            return default(T);
        return go1.GetComponent<T>();
    }

    public T GetChildComponent<T>(string controlName, Transform parent, bool isDirectChild = false)
    {
        if (!isDirectChild)
        {
            GameObject go = Nova.Util.GetObjectExactMatch(parent.gameObject, controlName);
            if (go == null)
                return default(T);
            return go.GetComponent<T>();
        }

        GameObject go1 = Nova.Util.GetDirectChildObject(parent.gameObject, controlName, true);
        if (go1 == null)
            return default(T);
        return go1.GetComponent<T>();
    }

    public T GetChildComponent<T>(string controlName, bool isDirectChild = false)
    {
        if (!isDirectChild)
        {
            GameObject go = Nova.Util.GetObjectExactMatch(gameObject, controlName);
            if (go == null)
                return default(T);
            return go.GetComponent<T>();
        }

        GameObject go1 = Nova.Util.GetDirectChildObject(gameObject, controlName, true);
        if (go1 == null)
            return default(T);
        return go1.GetComponent<T>();
    }
}
