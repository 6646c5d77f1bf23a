/*
 * Message passed through UINotify: an event name, its arguments, and optionally a sender or a
 * callback. Each constructor sets only its own extra and leaves the others null.
 */
using System;

/// <summary>
/// 通知数据
/// </summary>
public class NotificationData
{
    public UIEvent Name;
    public object[] Data;
    public object Sender;
    public Action<object> CallBack;

    public NotificationData(UIEvent name, object[] data)
    {
        Name = name;
        Data = data;
    }

    public NotificationData(UIEvent name, object[] data, object sender) : this(name, data)
    {
        Sender = sender;
    }

    public NotificationData(UIEvent name, object[] data, Action<object> callBack) : this(name, data)
    {
        CallBack = callBack;
    }
}
