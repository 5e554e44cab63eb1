/*
 * Exposes LuaAsync.IEAsync to Lua through SLua, with a constructor, the isEnd and Update methods,
 * and get/set pairs for five fields. Every wrapper follows one protocol. It takes the instance
 * from the first stack slot via checkSelf and any argument from slot 2. It pushes true as a
 * success flag before any result, and returns how many values it pushed. Any exception is routed
 * to error(l,e) instead of escaping into native Lua code. reg must run to attach these wrappers to
 * the type's table before scripts can use the class.
 */
using System;
using SLua;
[UnityEngine.Scripting.Preserve]
public class Lua_LuaAsync_IEAsync : LuaObject {
	public Lua_LuaAsync_IEAsync() {}
	/// <summary>
	/// MonoPInvokeCallback lets the native Lua runtime call these static methods under
	/// ahead-of-time compilation. Preserve stops Unity's code stripping from removing them, since
	/// they are reached only through reg.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[UnityEngine.Scripting.Preserve]
	static public int constructor(IntPtr l) {
		try
		  {
			// The LuaTable is read from slot 2, not 1. If that slot holds the wrong type,
			// checkType throws and the catch reports it. On success two values are returned: true,
			// then the new object.
			LuaAsync.IEAsync o;LuaTable a1;
			checkType(l,2,out a1);
			o=new LuaAsync.IEAsync(a1);
			pushValue(l,true);
			pushValue(l,o);
			return 2;
		  }
		  catch(Exception e) {
			return error(l,e);
		  }
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[UnityEngine.Scripting.Preserve]
	static public int isEnd(IntPtr l) {try {LuaAsync.IEAsync self=(LuaAsync.IEAsync)checkSelf(l);System.Boolean ret=self.isEnd();pushValue(l,true);pushValue(l,ret);return 2;}catch(Exception e) {return error(l,e);}}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[UnityEngine.Scripting.Preserve]
	static public int Update(IntPtr l) {try {LuaAsync.IEAsync self=(LuaAsync.IEAsync)checkSelf(l);System.Single a1;checkType(l,2,out a1);self.Update(a1);pushValue(l,true);return 1;}catch(Exception e) {return error(l,e);}}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[UnityEngine.Scripting.Preserve]
	static public int get_callback(IntPtr l) {try {LuaAsync.IEAsync self=(LuaAsync.IEAsync)checkSelf(l);pushValue(l,true);pushValue(l,self.callback);return 2;}catch(Exception e) {return error(l,e);}}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[UnityEngine.Scripting.Preserve]
	static public int set_callback(IntPtr l) {try {LuaAsync.IEAsync self=(LuaAsync.IEAsync)checkSelf(l);LuaFunction v;checkType(l,2,out v);self.callback=v;pushValue(l,true);return 1;}catch(Exception e) {return error(l,e);}}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[UnityEngine.Scripting.Preserve]
	static public int get_isNext(IntPtr l) {try {LuaAsync.IEAsync self=(LuaAsync.IEAsync)checkSelf(l);pushValue(l,true);pushValue(l,self.isNext);return 2;}catch(Exception e) {return error(l,e);}}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[UnityEngine.Scripting.Preserve]
	static public int set_isNext(IntPtr l) {try {LuaAsync.IEAsync self=(LuaAsync.IEAsync)checkSelf(l);System.Boolean v;checkType(l,2,out v);self.isNext=v;pushValue(l,true);return 1;}catch(Exception e) {return error(l,e);}}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[UnityEngine.Scripting.Preserve]
	static public int get_isError(IntPtr l) {try {LuaAsync.IEAsync self=(LuaAsync.IEAsync)checkSelf(l);pushValue(l,true);pushValue(l,self.isError);return 2;}catch(Exception e) {return error(l,e);}}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[UnityEngine.Scripting.Preserve]
	static public int set_isError(IntPtr l) {try {LuaAsync.IEAsync self=(LuaAsync.IEAsync)checkSelf(l);System.Boolean v;checkType(l,2,out v);self.isError=v;pushValue(l,true);return 1;}catch(Exception e) {return error(l,e);}}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[UnityEngine.Scripting.Preserve]
	static public int get_stop(IntPtr l) {try {LuaAsync.IEAsync self=(LuaAsync.IEAsync)checkSelf(l);pushValue(l,true);pushValue(l,self.stop);return 2;}catch(Exception e) {return error(l,e);}}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[UnityEngine.Scripting.Preserve]
	static public int set_stop(IntPtr l) {try {LuaAsync.IEAsync self=(LuaAsync.IEAsync)checkSelf(l);System.Boolean v;checkType(l,2,out v);self.stop=v;pushValue(l,true);return 1;}catch(Exception e) {return error(l,e);}}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[UnityEngine.Scripting.Preserve]
	static public int get_checkTimeout(IntPtr l) {try {LuaAsync.IEAsync self=(LuaAsync.IEAsync)checkSelf(l);pushValue(l,true);pushValue(l,self.checkTimeout);return 2;}catch(Exception e) {return error(l,e);}}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	[UnityEngine.Scripting.Preserve]
	static public int set_checkTimeout(IntPtr l) {try {LuaAsync.IEAsync self=(LuaAsync.IEAsync)checkSelf(l);System.Boolean v;checkType(l,2,out v);self.checkTimeout=v;pushValue(l,true);return 1;}catch(Exception e) {return error(l,e);}}
	[UnityEngine.Scripting.Preserve]
	static public void reg(IntPtr l) {
		// The type table must be fetched first, because each addMember call adds into it.
		getTypeTable(l,"LuaAsync.IEAsync");
		addMember(l,isEnd);
		addMember(l,Update);
		addMember(l,"callback",get_callback,set_callback,true);
		addMember(l,"isNext",get_isNext,set_isNext,true);
		addMember(l,"isError",get_isError,set_isError,true);
		addMember(l,"stop",get_stop,set_stop,true);
		addMember(l,"checkTimeout",get_checkTimeout,set_checkTimeout,true);
		// Runs last, after all members are added, to bind the constructor and the CLR type to the
		// finished table.
		createTypeMetatable(l,constructor, typeof(LuaAsync.IEAsync));
	}
}
