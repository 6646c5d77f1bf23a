using UnityEngine;

/// <summary>
/// 场景1入口: 启动 UI, 打开开始界面
/// </summary>
public class GameStart : MonoBehaviour
{
    void Start()
    {
        UIManager.Get().Start();
        UIManager.Get().CreateView(UI_Type_Enum.E_Splash);
    }
}
