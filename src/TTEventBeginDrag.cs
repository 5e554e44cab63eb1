/*
 * Each drag interface method forwards its event data to the matching delegate when one is set. An
 * unset slot ignores the event.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Drag handler slots kept apart from TTEventListener's.
/// </summary>
public class TTEventBeginDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public Action<PointerEventData> onBeginDrag, onDrag, onEndDrag;

    public static TTEventBeginDrag Get(GameObject go)
    {
        TTEventBeginDrag listener = go.GetComponent<TTEventBeginDrag>();
        // Get reuses the existing component, so repeated calls share one set of slots.
        return listener != null ? listener : go.AddComponent<TTEventBeginDrag>();
    }

    public void OnBeginDrag(PointerEventData eventData) { if (onBeginDrag != null) onBeginDrag(eventData); }
    public void OnDrag(PointerEventData eventData) { if (onDrag != null) onDrag(eventData); }
    public void OnEndDrag(PointerEventData eventData) { if (onEndDrag != null) onEndDrag(eventData); }
}
