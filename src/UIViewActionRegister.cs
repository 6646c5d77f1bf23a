/*
 * Creates one instance of each view action type, stores it in UIManager's table under its class
 * name and subscribes it to the events it lists; a repeat registration is skipped.
 * RegisterViewComponent then attaches a view to the stored action by that name, throwing
 * KeyNotFoundException if none exists.
 */
using Nova;

/// <summary>
/// 注册所有界面事件脚本
/// </summary>
public class UIViewActionRegister
{
    public void RegisterViewActions()
    {
        Register<GameViewAction>();
    }

    public BaseViewAction RegisterViewComponent(string name, BaseView view)
    {
        BaseViewAction action = Singleton<UIManager>.Get().BaseViewActionDic[name];
        action.ViewComponent = view;
        return action;
    }

    private void Register<T>() where T : BaseViewAction, new()
    {
        Map<string, BaseViewAction> dic = Singleton<UIManager>.Get().BaseViewActionDic;
        if (dic.ContainsKey(typeof(T).Name))
            return;
        T action = new T();
        dic.Add(typeof(T).Name, action);
        foreach (UIEvent e in action.RegisterNotifications())
            UINotify.Get().RegisterObserver(e, action);
    }
}
