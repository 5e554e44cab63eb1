/*
 * Exposes the static event-registration helpers of LuaEvent to Lua scripts through SLua. Each Add
 * wrapper reads a GameObject from stack slot 1 and a Lua function from slot 2. It converts the
 * function to a C# delegate, passes both to the LuaEvent method of the same name, and returns a
 * success flag to Lua. reg builds the "LuaEvent" type table: it adds each wrapper as a member,
 * then calls createTypeMetatable with constructor as the factory, so the members are added before
 * the metatable is created. An exception in any wrapper is caught and reported to Lua through
 * error(l,e) instead of escaping into the native Lua runtime.
 */
using System;
using UnityEngine;
using SLua;
using UnityEngine.EventSystems;
using DG.Tweening;
/// <summary>
/// Preserve stops Unity's code stripping from removing this class, whose members are reached
/// through the Lua registration in reg rather than through direct C# calls.
/// </summary>
[UnityEngine.Scripting.Preserve]
public class Lua_LuaEvent : LuaObject
{
    /// <summary>
    /// MonoPInvokeCallback lets the native Lua runtime call this static method under ahead-of-time
    /// compilation; the IntPtr-in, int-out signature must match LuaCSFunction.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    [UnityEngine.Scripting.Preserve]
    static public int constructor(IntPtr l)
    {
        try
        {
            LuaEvent o;
            o = new LuaEvent();
            // A true flag is pushed before the new instance, and the return value 2 counts both,
            // so Lua receives the flag first and then the object.
            pushValue(l,true);
            pushValue(l,o);
            return 2;
        }
        catch (Exception e)
        {
            // Whatever error(l,e) returns is passed straight back as the result count, so
            // exception handling is left to SLua's error path.
            return error(l,e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    [UnityEngine.Scripting.Preserve]
    static public int AddClick_s(IntPtr l)
    {
        try
        {
            UnityEngine.GameObject target;
            // Slot 1 is the first Lua argument because these are static members with no self
            // value; any exception thrown while reading or converting arguments is caught below.
            checkType(l,1,out target);
            System.Action<PointerEventData> handler;
            // The Lua function in slot 2 becomes an Action<PointerEventData>, so the Lua callback
            // is called with the pointer event data when the event fires.
            LuaDelegation.checkDelegate(l,2,out handler);
            LuaEvent.AddClick(target,handler);
            pushValue(l,true);
            // Only the flag counts as a return value, so the Lua caller gets back nothing except
            // the success flag.
            return 1;
        }
        catch (Exception e)
        {
            return error(l,e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    [UnityEngine.Scripting.Preserve]
    static public int AddDoubleClick_s(IntPtr l)
    {
        try
        {
            UnityEngine.GameObject target;
            checkType(l,1,out target);
            System.Action handler;
            // Double-click takes a plain Action, so unlike the pointer-data handlers the Lua
            // callback is called with no arguments.
            LuaDelegation.checkDelegate(l,2,out handler);
            LuaEvent.AddDoubleClick(target,handler);
            pushValue(l,true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l,e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    [UnityEngine.Scripting.Preserve]
    static public int AddPress_s(IntPtr l)
    {
        try
        {
            UnityEngine.GameObject target;
            checkType(l,1,out target);
            System.Action<PointerEventData> handler;
            LuaDelegation.checkDelegate(l,2,out handler);
            LuaEvent.AddPress(target,handler);
            pushValue(l,true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l,e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    [UnityEngine.Scripting.Preserve]
    static public int AddLongPress_s(IntPtr l)
    {
        try
        {
            UnityEngine.GameObject target;
            checkType(l,1,out target);
            System.Action handler;
            // Like double-click, long press takes a parameterless Action, so the Lua function gets
            // no event data.
            LuaDelegation.checkDelegate(l,2,out handler);
            LuaEvent.AddLongPress(target,handler);
            pushValue(l,true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l,e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    [UnityEngine.Scripting.Preserve]
    static public int AddPointerDown_s(IntPtr l)
    {
        try
        {
            UnityEngine.GameObject target;
            checkType(l,1,out target);
            System.Action<PointerEventData> handler;
            LuaDelegation.checkDelegate(l,2,out handler);
            // Pointer down, up, enter and exit follow the same pattern: the Lua callback receives
            // the PointerEventData for that event.
            LuaEvent.AddPointerDown(target,handler);
            pushValue(l,true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l,e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    [UnityEngine.Scripting.Preserve]
    static public int AddPointerUp_s(IntPtr l)
    {
        try
        {
            UnityEngine.GameObject target;
            checkType(l,1,out target);
            System.Action<PointerEventData> handler;
            LuaDelegation.checkDelegate(l,2,out handler);
            LuaEvent.AddPointerUp(target,handler);
            pushValue(l,true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l,e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    [UnityEngine.Scripting.Preserve]
    static public int AddPointerEnter_s(IntPtr l)
    {
        try
        {
            UnityEngine.GameObject target;
            checkType(l,1,out target);
            System.Action<PointerEventData> handler;
            LuaDelegation.checkDelegate(l,2,out handler);
            LuaEvent.AddPointerEnter(target,handler);
            pushValue(l,true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l,e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    [UnityEngine.Scripting.Preserve]
    static public int AddPointerExit_s(IntPtr l)
    {
        try
        {
            UnityEngine.GameObject target;
            checkType(l,1,out target);
            System.Action<PointerEventData> handler;
            LuaDelegation.checkDelegate(l,2,out handler);
            LuaEvent.AddPointerExit(target,handler);
            pushValue(l,true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l,e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    [UnityEngine.Scripting.Preserve]
    static public int AddBeginDrag_s(IntPtr l)
    {
        try
        {
            UnityEngine.GameObject target;
            checkType(l,1,out target);
            System.Action<PointerEventData> handler;
            LuaDelegation.checkDelegate(l,2,out handler);
            // The drag wrappers (begin, drag, end, drop) each register one handler per call and
            // share the same argument layout: GameObject first, then the Lua function.
            LuaEvent.AddBeginDrag(target,handler);
            pushValue(l,true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l,e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    [UnityEngine.Scripting.Preserve]
    static public int AddDrag_s(IntPtr l)
    {
        try
        {
            UnityEngine.GameObject target;
            checkType(l,1,out target);
            System.Action<PointerEventData> handler;
            LuaDelegation.checkDelegate(l,2,out handler);
            LuaEvent.AddDrag(target,handler);
            pushValue(l,true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l,e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    [UnityEngine.Scripting.Preserve]
    static public int AddEndDrag_s(IntPtr l)
    {
        try
        {
            UnityEngine.GameObject target;
            checkType(l,1,out target);
            System.Action<PointerEventData> handler;
            LuaDelegation.checkDelegate(l,2,out handler);
            LuaEvent.AddEndDrag(target,handler);
            pushValue(l,true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l,e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    [UnityEngine.Scripting.Preserve]
    static public int AddDrop_s(IntPtr l)
    {
        try
        {
            UnityEngine.GameObject target;
            checkType(l,1,out target);
            System.Action<PointerEventData> handler;
            LuaDelegation.checkDelegate(l,2,out handler);
            LuaEvent.AddDrop(target,handler);
            pushValue(l,true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l,e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    [UnityEngine.Scripting.Preserve]
    static public int AddBeginDragStand_s(IntPtr l)
    {
        try
        {
            UnityEngine.GameObject target;
            checkType(l,1,out target);
            System.Action<PointerEventData> handler;
            LuaDelegation.checkDelegate(l,2,out handler);
            // The Stand-suffixed wrappers read arguments exactly like their counterparts without
            // the suffix and differ only in which LuaEvent method they call.
            LuaEvent.AddBeginDragStand(target,handler);
            pushValue(l,true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l,e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    [UnityEngine.Scripting.Preserve]
    static public int AddDragStand_s(IntPtr l)
    {
        try
        {
            UnityEngine.GameObject target;
            checkType(l,1,out target);
            System.Action<PointerEventData> handler;
            LuaDelegation.checkDelegate(l,2,out handler);
            LuaEvent.AddDragStand(target,handler);
            pushValue(l,true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l,e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    [UnityEngine.Scripting.Preserve]
    static public int AddEndDragStand_s(IntPtr l)
    {
        try
        {
            UnityEngine.GameObject target;
            checkType(l,1,out target);
            System.Action<PointerEventData> handler;
            LuaDelegation.checkDelegate(l,2,out handler);
            LuaEvent.AddEndDragStand(target,handler);
            pushValue(l,true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l,e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    [UnityEngine.Scripting.Preserve]
    static public int AddDownStand_s(IntPtr l)
    {
        try
        {
            UnityEngine.GameObject target;
            checkType(l,1,out target);
            System.Action<PointerEventData> handler;
            LuaDelegation.checkDelegate(l,2,out handler);
            // AddDownStand and AddUpStand also take an Action<PointerEventData>, so their Lua
            // callbacks receive the event data.
            LuaEvent.AddDownStand(target,handler);
            pushValue(l,true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l,e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    [UnityEngine.Scripting.Preserve]
    static public int AddUpStand_s(IntPtr l)
    {
        try
        {
            UnityEngine.GameObject target;
            checkType(l,1,out target);
            System.Action<PointerEventData> handler;
            LuaDelegation.checkDelegate(l,2,out handler);
            LuaEvent.AddUpStand(target,handler);
            pushValue(l,true);
            return 1;
        }
        catch (Exception e)
        {
            return error(l,e);
        }
    }
    [UnityEngine.Scripting.Preserve]
    static public void reg(IntPtr l)
    {
        // Opens the type table under the name "LuaEvent", which is the name Lua scripts use to
        // reach these functions.
        getTypeTable(l, "LuaEvent");
        // A wrapper must be added here to be reachable from Lua; defining the method is not enough
        // on its own.
        addMember(l, AddClick_s);
        addMember(l, AddDoubleClick_s);
        addMember(l, AddPress_s);
        addMember(l, AddLongPress_s);
        addMember(l, AddPointerDown_s);
        addMember(l, AddPointerUp_s);
        addMember(l, AddPointerEnter_s);
        addMember(l, AddPointerExit_s);
        addMember(l, AddBeginDrag_s);
        addMember(l, AddDrag_s);
        addMember(l, AddEndDrag_s);
        addMember(l, AddDrop_s);
        addMember(l, AddBeginDragStand_s);
        addMember(l, AddDragStand_s);
        addMember(l, AddEndDragStand_s);
        addMember(l, AddDownStand_s);
        addMember(l, AddUpStand_s);
        // Creating the metatable comes last, after every member is in the table, and ties it to
        // typeof(LuaEvent) with constructor as the way Lua creates instances.
        createTypeMetatable(l, constructor, typeof(LuaEvent));
    }
}
