using System.Collections.Generic;

/// <summary>
/// 界面事件脚本: 接收 UINotify 的通知并转给界面
/// </summary>
public abstract class BaseViewAction
{
    public BaseView ViewComponent;

    public abstract List<UIEvent> RegisterNotifications();

    public abstract void HandleNotification(NotificationData data);
}
