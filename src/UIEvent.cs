/// <summary>
/// UI 通知事件
/// </summary>
public enum UIEvent
{
    /// <summary>
    /// Kinds of UI notification; each view action subscribes to the ones it lists.
    /// </summary>
    ShowView,
    HideView,
    CloseView,
    UpdateCoin,
    UpdateAdBtn,
    UpdateAdIcon,
    UpdateWarShipHp,
    UpdateMask,
    SelectDamageType,
    OpenAdPopup,
    RestartGame
}
