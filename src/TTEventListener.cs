/*
 * Long press and double click are derived from scaled Time.time. OnPointerDown starts pressing and
 * records pressTime, Update polls it each frame, and up or exit cancels it. lastClickTime pairs
 * consecutive clicks.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// One handler slot per pointer event of its GameObject. Press fires with pointer down; two clicks
/// within doubleClickTime make a double click; a press held past longPressTime fires long press once.
/// </summary>
public class TTEventListener : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler,
    IPointerEnterHandler, IPointerExitHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler
{
    public Action<PointerEventData> onClick, onPress, onDown, onUp, onEnter, onExit, onBeginDrag, onDrag, onEndDrag, onDrop;
    public Action<GameObject> onDoubleClick, onLongPress;
    public float doubleClickTime = 0.3f;
    public float longPressTime = 0.5f;

    /// <summary>
    /// Negative infinity means the first click can never count as a double.
    /// </summary>
    private float lastClickTime = float.NegativeInfinity;
    private float pressTime;
    private bool pressing;

    public static TTEventListener Get(GameObject go)
    {
        TTEventListener listener = go.GetComponent<TTEventListener>();
        return listener != null ? listener : go.AddComponent<TTEventListener>();
    }

    void Update()
    {
        // After a press at 2.0, the first frame with Time.time at or past 2.5 fires. Clearing
        // pressing makes it fire once.
        if (pressing && Time.time - pressTime >= longPressTime)
        {
            pressing = false;
            if (onLongPress != null) onLongPress(gameObject);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (onClick != null) onClick(eventData);
        // Clicks at 1.00 and 1.25 differ by 0.25, which is within 0.3, so a double fires. onClick
        // still fires for both clicks.
        if (Time.time - lastClickTime <= doubleClickTime)
        {
            // The reset makes a third click at 1.40 start a new pair.
            lastClickTime = float.NegativeInfinity;
            if (onDoubleClick != null) onDoubleClick(gameObject);
        }
        else lastClickTime = Time.time;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        pressing = true;
        pressTime = Time.time;
        // onPress runs before onDown on the same pointer down.
        if (onPress != null) onPress(eventData);
        if (onDown != null) onDown(eventData);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        pressing = false;
        if (onUp != null) onUp(eventData);
    }

    public void OnPointerEnter(PointerEventData eventData) { if (onEnter != null) onEnter(eventData); }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Leaving the object cancels a pending long press.
        pressing = false;
        if (onExit != null) onExit(eventData);
    }

    public void OnBeginDrag(PointerEventData eventData) { if (onBeginDrag != null) onBeginDrag(eventData); }
    public void OnDrag(PointerEventData eventData) { if (onDrag != null) onDrag(eventData); }
    public void OnEndDrag(PointerEventData eventData) { if (onEndDrag != null) onEndDrag(eventData); }
    public void OnDrop(PointerEventData eventData) { if (onDrop != null) onDrop(eventData); }
}
