using System;
using System.Collections.Generic;

/// <summary>
/// 通知
/// </summary>
public class UINotify : Singleton<UINotify>
{
    /// <summary>
    /// One observer list per event; an event's key is removed once its last observer leaves.
    /// </summary>
    public Dictionary<UIEvent, List<BaseViewAction>> m_observersDic = new Dictionary<UIEvent, List<BaseViewAction>>();

    /// <summary>
    /// 注册通知信息
    /// </summary>
    /// <param name="name"></param>
    /// <param name="observer"></param>
    public void RegisterObserver(UIEvent name, BaseViewAction observer)
    {
        if (!m_observersDic.ContainsKey(name))
            m_observersDic.Add(name, new List<BaseViewAction>());

        List<BaseViewAction> observersList = m_observersDic[name];
        // Duplicate registrations are ignored, so an observer handles each sent event at most
        // once.
        if (!observersList.Contains(observer))
            observersList.Add(observer);
    }

    /// <summary>
    /// 发送通知
    /// </summary>
    /// <param name="name"></param>
    public void SendNotification(UIEvent name)
    {
        SendNotification(new NotificationData(name, null));
    }

    public void SendNotification(UIEvent name, params object[] data)
    {
        SendNotification(new NotificationData(name, data));
    }

    public void SendNotification(UIEvent name, object[] data, object sender)
    {
        SendNotification(new NotificationData(name, data, sender));
    }
    
    public void SendNotification(UIEvent name, object[] data, Action<object> callBack)
    {
        SendNotification(new NotificationData(name, data, callBack));
    }

    /// <summary>
    /// 发送通知
    /// </summary>
    /// <param name="data"></param>
    private void SendNotification(NotificationData data)
    {
        List<BaseViewAction> observersList = null;
        if (m_observersDic.ContainsKey(data.Name))
        {
            observersList = m_observersDic[data.Name];
        }
        
        if (observersList != null)
        {
            // A copy is walked, so every observer registered when the event is sent gets it once,
            // even if an observer is added or removed during dispatch.
            foreach (BaseViewAction observer in observersList.ToArray())
            {
                observer.HandleNotification(data);
            }
        }
    }

    /// <summary>
    /// 移除Observer
    /// </summary>
    /// <param name="name"></param>
    /// <param name="observer"></param>
    public void RemoveObserver(UIEvent name, BaseViewAction observer)
    {
        if (!m_observersDic.ContainsKey(name))
            return;

        List<BaseViewAction> observersList = m_observersDic[name];
        if (observersList.Contains(observer))
        {
            observersList.Remove(observer);

            if (observersList.Count == 0)
                m_observersDic.Remove(name);
        }
    }
}
