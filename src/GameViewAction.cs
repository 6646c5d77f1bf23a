/*
 * Routes UI notifications to the game panel: RegisterNotifications lists the events this action
 * wants, and HandleNotification passes each one to the matching GameView method, unboxing the
 * first payload item where that method takes an argument.
 */
using System.Collections.Generic;

public class GameViewAction : BaseViewAction
{
    private GameView gameView;

    public override List<UIEvent> RegisterNotifications()
    {
        return new List<UIEvent>() {
            UIEvent.ShowView,
            UIEvent.UpdateCoin,
            UIEvent.UpdateAdBtn,
            UIEvent.UpdateAdIcon,
            UIEvent.UpdateWarShipHp,
            UIEvent.UpdateMask,
            UIEvent.SelectDamageType,
            UIEvent.OpenAdPopup,
            UIEvent.RestartGame
        };
    }

    public override void HandleNotification(NotificationData data)
    {
        if (gameView == null) gameView = (GameView)ViewComponent;
        // The view is taken from ViewComponent once and then kept. Every notification is dropped
        // until it is set, and also while the panel is not showing or is inactive in the
        // hierarchy.
        if (gameView == null || !gameView.isShowing || !gameView.gameObject.activeInHierarchy) return;
        switch (data.Name)
        {
            case UIEvent.ShowView:
                gameView.ShowView();
                break;
            case UIEvent.HideView:
                break;
            case UIEvent.CloseView:
                break;
            case UIEvent.UpdateCoin:
                gameView.UpdateCoin();
                break;
            case UIEvent.UpdateAdBtn:
                gameView.UpdateAdBtn();
                break;
            case UIEvent.UpdateAdIcon:
                gameView.UpdateAdIcon();
                break;
            case UIEvent.UpdateWarShipHp:
                // The payload item is unboxed, so the sender must box a float here and an int in
                // the int cases below; a boxed int or double here would throw
                // InvalidCastException.
                gameView.UpdateWarShipHp((float) data.Data[0]);
                break;
            case UIEvent.UpdateMask:
                gameView.UpdateMask((int) data.Data[0]);
                break;
            case UIEvent.SelectDamageType:
                gameView.SelectDamageType((int) data.Data[0]);
                break;
            case UIEvent.OpenAdPopup:
                gameView.OpenAdPopup((int) data.Data[0]);
                break;
            case UIEvent.RestartGame:
                gameView.RestartGame();
                break;
        }
    }
}
