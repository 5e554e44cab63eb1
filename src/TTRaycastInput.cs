/*
 * Makes a left-button press select this object in the current EventSystem.
 */
using UnityEngine;
using UnityEngine.EventSystems;

// ray下层GraphicRaycaster可以接收处理事件

public class TTRaycastInput : MonoBehaviour, IPointerDownHandler {
    public void OnPointerDown (PointerEventData eventData) {
        // Other buttons, or no EventSystem, leave the selection unchanged.
        if ( eventData.button == PointerEventData.InputButton.Left && EventSystem.current != null )
        {
            EventSystem.current.SetSelectedGameObject ( base.gameObject, eventData );
        }
    }
}
