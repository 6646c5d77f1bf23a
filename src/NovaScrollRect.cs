/*
 * A ScrollRect that keeps its usual drag behaviour, then tells listeners when a drag begins or
 * ends.
 */
using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class NovaScrollRect : ScrollRect
{
    public Action<PointerEventData> onBeginDrag, onEndDrag;

    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
        onBeginDrag?.Invoke(eventData);
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
        onEndDrag?.Invoke(eventData);
    }
}
