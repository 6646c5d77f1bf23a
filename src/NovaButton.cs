/*
 * Adds a per-frame press state machine to the UI Button. Pointer events set the state, LateUpdate
 * advances it, and Update tints the target graphic and fires the held callback on every frame
 * while the button is pressed.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class NovaButton : Button
{
    public enum ButtonStates
    {
        Off,
        ButtonDown,
        ButtonPressed,
        ButtonUp,
        Disabled
    }


    // 当前状态
    public ButtonStates CurrentState { get; protected set; }
    public System.Action onPointDown, onPointPressed, onPointUp;

    protected virtual void Update()
    {
        switch (CurrentState)
        {
            case ButtonStates.Off:
            case ButtonStates.ButtonDown:
            case ButtonStates.ButtonUp:
            case ButtonStates.Disabled:
                if (targetGraphic)
                    targetGraphic.color = colors.normalColor;
                break;
            case ButtonStates.ButtonPressed:
                OnPointerPressed();
                if (targetGraphic)
                    targetGraphic.color = colors.pressedColor;
                break;
        }
    }

    /// <summary>
    /// Runs after Update, so a ButtonDown set by a press becomes ButtonPressed before the next
    /// frame's Update, which then calls OnPointerPressed on each frame. ButtonUp lasts one frame
    /// and then returns to Off.
    /// </summary>
    protected virtual void LateUpdate()
    {
        if (CurrentState == ButtonStates.ButtonUp)
            CurrentState = ButtonStates.Off;
        if (CurrentState == ButtonStates.ButtonDown)
            CurrentState = ButtonStates.ButtonPressed;
    }

    /// <summary>
    /// 按住中
    /// </summary>
    public virtual void OnPointerPressed()
    {
        CurrentState = ButtonStates.ButtonPressed;
        onPointPressed?.Invoke();
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        CurrentState = ButtonStates.ButtonDown;
        onPointDown?.Invoke();
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        // A release with no matching press, such as one that arrives in Off or a second one in
        // ButtonUp, is ignored, so onPointUp fires at most once per press.
        if (CurrentState != ButtonStates.ButtonPressed && CurrentState != ButtonStates.ButtonDown)
            return;

        CurrentState = ButtonStates.ButtonUp;
        onPointUp?.Invoke();
    }
}
