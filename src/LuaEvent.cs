/*
 * Exposes static helpers to Lua, marked for SLua export, that bind Lua callbacks to pointer and
 * drag events on a GameObject. Each method gets an event component for the object through a
 * Get(go) call and assigns a wrapper delegate to one of its handler fields. Most bindings go
 * through TTEventListener, while the Stand variants use TTEventBeginDrag for drag and TTEventDown
 * for down and up. Each handler is assigned rather than added, so a second call for the same event
 * on the same object replaces the first callback.
 */
using UnityEngine;
using UnityEngine.EventSystems;


[SLua.CustomLuaClassAttribute]
public class LuaEvent
{

    public LuaEvent(){
    }

    /// <summary>
    /// The wrapper checks fn only when the event fires, so passing null does not clear the binding;
    /// the event stays bound and does nothing.
    /// </summary>
    public static void AddClick(GameObject go, System.Action<PointerEventData> fn)
    {
        var comp = TTEventListener.Get(go);
        comp.onClick = (PointerEventData data) => { if(fn != null) fn(data); };
    }

    /// <summary>
    /// onDoubleClick supplies a GameObject, which the wrapper drops so the Lua callback takes no
    /// arguments; AddLongPress does the same.
    /// </summary>
    public static void AddDoubleClick(GameObject go, System.Action fn)
    {
        var comp = TTEventListener.Get(go);
        comp.onDoubleClick = (GameObject data) => { if(fn != null) fn(); };
    }

    public static void AddPress(GameObject go, System.Action<PointerEventData> fn)
    {
        var comp = TTEventListener.Get(go);
        comp.onPress =  (PointerEventData data) => { if(fn != null) fn(data); };
    }

    public static void AddLongPress(GameObject go, System.Action fn)
    {
        var comp = TTEventListener.Get(go);
        comp.onLongPress = (GameObject data) => { if(fn != null) fn(); };
    }

    public static void AddPointerDown(GameObject go, System.Action<PointerEventData> fn)
    {
        var comp = TTEventListener.Get(go);
        comp.onDown =  (PointerEventData data) => { if(fn != null) fn(data); };
    }

    public static void AddPointerUp(GameObject go, System.Action<PointerEventData> fn)
    {
        var comp = TTEventListener.Get(go);
        comp.onUp =  (PointerEventData data) => { if(fn != null) fn(data); };
    }

    public static void AddPointerEnter(GameObject go, System.Action<PointerEventData> fn)
    {
        var comp = TTEventListener.Get(go);
        comp.onEnter = (PointerEventData data) => { if(fn != null) fn(data); };
    }

    public static void AddPointerExit(GameObject go, System.Action<PointerEventData> fn)
    {
        var comp = TTEventListener.Get(go);
        comp.onExit = (PointerEventData data) => { if(fn != null) fn(data); };
    }


    /// <summary>
    /// These drag handlers live on TTEventListener, the same component type used for clicks,
    /// presses and pointer events, while the Stand versions below set them on TTEventBeginDrag
    /// instead.
    /// </summary>
    public static void AddBeginDrag(GameObject go, System.Action<PointerEventData> fn)
    {
        var comp = TTEventListener.Get(go);
        comp.onBeginDrag = (PointerEventData data) => { if(fn != null) fn(data); };
    }

    public static void AddDrag(GameObject go, System.Action<PointerEventData> fn)
    {
        var comp = TTEventListener.Get(go);
        comp.onDrag = (PointerEventData data) => { if(fn != null) fn(data); };
    }

    public static void AddEndDrag(GameObject go, System.Action<PointerEventData> fn)
    {
        var comp = TTEventListener.Get(go);
        comp.onEndDrag = (PointerEventData data) => { if(fn != null) fn(data); };
    }

    public static void AddDrop(GameObject go, System.Action<PointerEventData> fn)
    {
        var comp = TTEventListener.Get(go);
        comp.onDrop = (PointerEventData data) => { if(fn != null) fn(data); };
    }


    public static void AddBeginDragStand(GameObject go, System.Action<PointerEventData> fn)
    {
        var comp = TTEventBeginDrag.Get(go);
        comp.onBeginDrag = (PointerEventData data) => { if(fn != null) fn(data); };
    }

    public static void AddDragStand(GameObject go, System.Action<PointerEventData> fn)
    {
        var comp = TTEventBeginDrag.Get(go);
        comp.onDrag = (PointerEventData data) => { if(fn != null) fn(data); };
    }

    public static void AddEndDragStand(GameObject go, System.Action<PointerEventData> fn)
    {
        var comp = TTEventBeginDrag.Get(go);
        comp.onEndDrag = (PointerEventData data) => { if(fn != null) fn(data); };
    }

    /// <summary>
    /// Down and up here set TTEventDown's onPointerDown and onPointerUp, not the onDown and onUp
    /// fields that AddPointerDown and AddPointerUp set on TTEventListener.
    /// </summary>
    public static void AddDownStand(GameObject go, System.Action<PointerEventData> fn)
    {
        var comp = TTEventDown.Get(go);
        comp.onPointerDown = (PointerEventData data) => { if(fn != null) fn(data); };
    }

    public static void AddUpStand(GameObject go, System.Action<PointerEventData> fn)
    {
        var comp = TTEventDown.Get(go);
        comp.onPointerUp = (PointerEventData data) => { if(fn != null) fn(data); };
    }
}
