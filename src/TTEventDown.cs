/*
 * The down and up interface methods forward to their delegates when they are set. Get reuses an
 * existing component or adds one.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Pointer down and up handler slots kept apart from TTEventListener's.
/// </summary>
public class TTEventDown : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public Action<PointerEventData> onPointerDown, onPointerUp;

    public static TTEventDown Get(GameObject go)
    {
        TTEventDown listener = go.GetComponent<TTEventDown>();
        // Because the component is reused, a second Get does not stack another one.
        return listener != null ? listener : go.AddComponent<TTEventDown>();
    }

    public void OnPointerDown(PointerEventData eventData) { if (onPointerDown != null) onPointerDown(eventData); }
    public void OnPointerUp(PointerEventData eventData) { if (onPointerUp != null) onPointerUp(eventData); }
}
