// Replacement for the SLua binding library (not SLua's code): values between C# and Lua, the Lua_* wrappers' registration, reflection binding.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.InteropServices;
using KeraLua;

namespace SLua
{
    /// <summary>
    /// Base of the Lua_* wrappers. A C# object reaches Lua as a userdata holding a handle into `objs`; its metatable
    /// (one per type) serves the wrapper's registered members first, then fields, properties and methods by reflection.
    /// Bound functions answer (true, results...) or (false, message); the prelude's wrappers make that plain results or
    /// a Lua error.
    /// </summary>
    public class LuaObject
    {
        static readonly List<object> objs = new List<object> { null };
        static readonly Stack<int> freeSlots = new Stack<int>();
        static readonly List<Delegate> keep = new List<Delegate>();
        static readonly Dictionary<Type, int> typeIds = new Dictionary<Type, int>();
        static readonly List<Type> types = new List<Type>();

        class Group { public string name; public MethodInfo[] ms; public bool isStatic; }
        static readonly List<Group> groups = new List<Group>();
        static readonly Dictionary<string, int> groupIds = new Dictionary<string, int>();

        internal static readonly Dictionary<string, KeraLua.LuaFunction> raws = new Dictionary<string, KeraLua.LuaFunction> {
            { "get", Index }, { "set", NewIndex }, { "sget", StaticIndex }, { "sset", StaticNewIndex }, { "call", Call },
            { "gc", Gc }, { "eq", Eq }, { "str", Str }, { "load", Load } };

        static LuaState S { get { return LuaState.main; } }

        // ---- the wrappers' API ----

        public static int error(IntPtr l, Exception e)
        {
            var L = LuaState.Get(l);
            L.PushBoolean(false);
            L.PushString(e.Message);
            return 2;
        }

        public static void pushValue(IntPtr l, object o) { pushValue(LuaState.Get(l), o); }

        public static bool checkType<T>(IntPtr l, int p, out T v)
        {
            v = (T)ToCs(LuaState.Get(l), p, typeof(T));
            return true;
        }

        public static object checkSelf(IntPtr l)
        {
            object o = ToUserObject(LuaState.Get(l), 1);
            if (o == null) throw new Exception("argument 1: a C# object expected (call with ':')");
            return o;
        }

        /// <summary>The value at p as C#; a Lua string gives null (read it with LuaDLL.luaS_tolstring32).</summary>
        public static object checkVar(IntPtr l, int p)
        {
            var L = LuaState.Get(l);
            return L.Type(p) == LuaType.String ? null : ToObject(L, p);
        }

        /// <summary>Opens the type table `name` (nested tables for dots) for addMember; createTypeMetatable closes it.</summary>
        public static void getTypeTable(IntPtr l, string name)
        {
            var L = LuaState.Get(l);
            S.PushRef(L, S.refTypeTable);
            L.PushString(name);
            if (!S.PCall(L, 1, 1)) L.NewTable();
            L.NewTable(); // instance methods
            L.NewTable(); // instance properties
            L.NewTable(); // static properties
        }

        /// <summary>A name ending in _s is a static function (suffix dropped), otherwise an instance method (self at 1).</summary>
        public static void addMember(IntPtr l, LuaCSFunction f)
        {
            string name = f.Method.Name;
            bool isStatic = name.EndsWith("_s");
            var L = LuaState.Get(l);
            int top = L.GetTop();
            L.PushString(isStatic ? name.Substring(0, name.Length - 2) : name);
            PushWrapped(L, f);
            L.RawSet(isStatic ? top - 3 : top - 2);
        }

        public static void addMember(IntPtr l, string name, LuaCSFunction get, LuaCSFunction set, bool isInstance)
        {
            var L = LuaState.Get(l);
            int top = L.GetTop();
            L.PushString(name);
            L.NewTable();
            if (get != null) { PushWrapped(L, get); L.RawSetInteger(-2, 1); }
            if (set != null) { PushWrapped(L, set); L.RawSetInteger(-2, 2); }
            L.RawSet(isInstance ? top - 1 : top);
        }

        /// <summary>The type table becomes callable through the wrapper's constructor (type table at 1) and the type's instances get the members.</summary>
        public static void createTypeMetatable(IntPtr l, LuaCSFunction con, Type t)
        {
            var L = LuaState.Get(l);
            int top = L.GetTop(), tid = TypeId(t);
            S.PushRef(L, S.refNewClass);
            L.PushCopy(top - 3);
            L.PushInteger(tid);
            L.PushCopy(top);
            if (con != null) PushWrapped(L, con); else L.PushNil();
            S.PCall(L, 4, 0);
            S.PushRef(L, S.refNewMt);
            L.PushInteger(tid);
            L.PushCopy(top - 2);
            L.PushCopy(top - 1);
            S.PCall(L, 3, 0);
            L.SetTop(top - 4);
        }

        /// <summary>A class without wrapper as a global table: [StaticExport] raw functions, then static members by reflection.</summary>
        public static void bindType(IntPtr l, Type t)
        {
            getTypeTable(l, t.FullName.Replace('+', '.'));
            var L = LuaState.Get(l);
            int top = L.GetTop();
            foreach (var m in t.GetMethods(BindingFlags.Public | BindingFlags.Static))
                if (m.IsDefined(typeof(StaticExportAttribute), false))
                {
                    L.PushString(m.Name);
                    PushWrapped(L, (LuaCSFunction)Delegate.CreateDelegate(typeof(LuaCSFunction), m));
                    L.RawSet(top - 3);
                }
            createTypeMetatable(l, null, t);
        }

        // ---- values ----

        internal static void pushValue(KeraLua.Lua L, object o)
        {
            if (o == null || (o is UnityEngine.Object && (UnityEngine.Object)o == null)) { L.PushNil(); return; }
            switch (Type.GetTypeCode(o.GetType()))
            {
                case TypeCode.Boolean: L.PushBoolean((bool)o); return;
                case TypeCode.String: case TypeCode.Char: L.PushString(o.ToString()); return;
                case TypeCode.Single: case TypeCode.Double: case TypeCode.Decimal: L.PushNumber(Convert.ToDouble(o)); return;
                case TypeCode.SByte: case TypeCode.Byte: case TypeCode.Int16: case TypeCode.UInt16: case TypeCode.Int32:
                case TypeCode.UInt32: case TypeCode.Int64: case TypeCode.UInt64: L.PushInteger(Convert.ToInt64(o)); return;
            }
            if (o is byte[]) { L.PushBuffer((byte[])o); return; }
            if (o is LuaVar) { ((LuaVar)o).push(L); return; }
            int h;
            if (freeSlots.Count > 0) { h = freeSlots.Pop(); objs[h] = o; } else { h = objs.Count; objs.Add(o); }
            Marshal.WriteInt32(L.NewUserData(4), h);
            int tid = TypeId(o.GetType());
            S.PushRef(L, S.refMts);
            if (L.RawGetInteger(-1, tid) == LuaType.Nil)
            {
                L.Pop(1);
                S.PushRef(L, S.refNewMt);
                L.PushInteger(tid);
                L.NewTable();
                L.NewTable();
                if (!S.PCall(L, 3, 1)) L.NewTable();
            }
            L.Remove(-2);
            L.SetMetaTable(-2);
        }

        internal static object ToUserObject(KeraLua.Lua L, int idx)
        {
            if (L.Type(idx) != LuaType.UserData || !L.GetMetaTable(idx)) return null;
            L.PushString("__slua");
            bool ours = L.RawGet(-2) != LuaType.Nil;
            L.Pop(2);
            return ours ? objs[Marshal.ReadInt32(L.ToUserData(idx))] : null;
        }

        static int Ref(KeraLua.Lua L, int idx)
        {
            L.PushCopy(idx);
            return L.Ref(LuaRegistry.Index);
        }

        /// <summary>The value as its natural C# type: bool, int (long when larger), double, string, LuaTable, LuaFunction, object.</summary>
        internal static object ToObject(KeraLua.Lua L, int idx)
        {
            switch (L.Type(idx))
            {
                case LuaType.Boolean: return L.ToBoolean(idx);
                case LuaType.Number:
                    if (!L.IsInteger(idx)) return L.ToNumber(idx);
                    long n = L.ToInteger(idx);
                    return n >= int.MinValue && n <= int.MaxValue ? (object)(int)n : n;
                case LuaType.String: return L.ToString(idx, false);
                case LuaType.Table: return new LuaTable(S, Ref(L, idx));
                case LuaType.Function: return new LuaFunction(S, Ref(L, idx));
                case LuaType.UserData: return ToUserObject(L, idx);
            }
            return null;
        }

        static bool IsNumeric(Type t) { var c = Type.GetTypeCode(t); return !t.IsEnum && c >= TypeCode.SByte && c <= TypeCode.Decimal; }
        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        /// <summary>The value at idx converted to t, or an exception naming what was expected.</summary>
        internal static object ToCs(KeraLua.Lua L, int idx, Type t)
        {
            idx = L.AbsIndex(idx);
            var lt = L.Type(idx);
            if (lt == LuaType.Nil || lt == LuaType.None) { if (!t.IsValueType) return null; }
            else if (t == typeof(object)) return ToObject(L, idx);
            else switch (lt)
            {
                case LuaType.Number:
                    if (t.IsEnum) return Enum.ToObject(t, (long)L.ToNumber(idx));
                    if (!IsNumeric(t)) break;
                    if (L.IsInteger(idx)) return Convert.ChangeType(L.ToInteger(idx), t);
                    double d = L.ToNumber(idx);
                    return Convert.ChangeType(Type.GetTypeCode(t) <= TypeCode.UInt64 ? Math.Truncate(d) : d, t);
                case LuaType.Boolean: if (t == typeof(bool)) return L.ToBoolean(idx); break;
                case LuaType.String:
                    if (t == typeof(string)) return L.ToString(idx, false);
                    if (t == typeof(byte[])) return L.ToBuffer(idx, false);
                    break;
                case LuaType.Function:
                    if (t == typeof(LuaFunction)) return ToObject(L, idx);
                    if (typeof(Delegate).IsAssignableFrom(t)) return LuaDelegation.Make(t, (LuaFunction)ToObject(L, idx));
                    break;
                case LuaType.Table:
                    if (t == typeof(LuaTable)) return ToObject(L, idx);
                    if (t.IsArray || IsList(t))
                    {
                        int n = (int)L.RawLen(idx);
                        Type e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                        IList list = t.IsArray ? Array.CreateInstance(e, n) : (IList)Activator.CreateInstance(t);
                        for (int i = 0; i < n; i++)
                        {
                            L.RawGetInteger(idx, i + 1);
                            object v = ToCs(L, -1, e);
                            L.Pop(1);
                            if (t.IsArray) list[i] = v; else list.Add(v);
                        }
                        return list;
                    }
                    if (t.IsValueType && !t.IsPrimitive && !t.IsEnum)
                    {
                        // A struct (Vector3, Color...) from {x=..,y=..} or {1,2,3}: fields by name, else by position.
                        object box = Activator.CreateInstance(t);
                        int i = 0;
                        foreach (var f in t.GetFields(BindingFlags.Public | BindingFlags.Instance))
                        {
                            L.PushString(f.Name);
                            if (L.RawGet(idx) == LuaType.Nil) { L.Pop(1); L.RawGetInteger(idx, ++i); } else i++;
                            if (!L.IsNil(-1)) f.SetValue(box, ToCs(L, -1, f.FieldType));
                            L.Pop(1);
                        }
                        return box;
                    }
                    break;
                case LuaType.UserData:
                    object o = ToUserObject(L, idx);
                    if (o != null && t.IsInstanceOfType(o)) return o;
                    break;
            }
            throw new Exception(string.Format("argument {0}: {1} expected, got {2}", idx, t.Name, L.TypeName(lt)));
        }

        /// <summary>How well the value at idx fits t: 0 not at all, 1 loosely, 2 well, 3 the exact object type.</summary>
        static int Match(KeraLua.Lua L, int idx, Type t)
        {
            bool obj = t == typeof(object);
            switch (L.Type(idx))
            {
                case LuaType.None: case LuaType.Nil: return t.IsValueType ? 0 : 1;
                case LuaType.Number: return IsNumeric(t) || t.IsEnum ? 2 : obj ? 1 : 0;
                case LuaType.Boolean: return t == typeof(bool) ? 2 : obj ? 1 : 0;
                case LuaType.String: return t == typeof(string) || t == typeof(byte[]) ? 2 : obj ? 1 : 0;
                case LuaType.Function: return t == typeof(LuaFunction) || typeof(Delegate).IsAssignableFrom(t) ? 2 : obj ? 1 : 0;
                case LuaType.Table: return t == typeof(LuaTable) ? 2 : obj || t.IsArray || IsList(t) || (t.IsValueType && !t.IsPrimitive && !t.IsEnum) ? 1 : 0;
                case LuaType.UserData:
                    object o = ToUserObject(L, idx);
                    return o == null ? 0 : o.GetType() == t ? 3 : t.IsInstanceOfType(o) ? 2 : 0;
            }
            return obj ? 1 : 0;
        }

        // ---- registration helpers ----

        internal static int TypeId(Type t)
        {
            int id;
            if (!typeIds.TryGetValue(t, out id)) { id = types.Count; types.Add(t); typeIds[t] = id; }
            return id;
        }

        static void PushWrapped(KeraLua.Lua L, LuaCSFunction f)
        {
            KeraLua.LuaFunction raw = l => { try { return f(l); } catch (Exception e) { return error(l, e); } };
            keep.Add(raw);
            S.PushRef(L, S.refWrap);
            L.PushCFunction(raw);
            if (!S.PCall(L, 1, 1)) L.PushNil();
        }

        static bool Hidden(MemberInfo m) { return m.IsDefined(typeof(DoNotToLuaAttribute), true); }

        static int GroupId(Type t, string name, bool isStatic)
        {
            string key = t.AssemblyQualifiedName + "|" + name + "|" + isStatic;
            int id;
            if (groupIds.TryGetValue(key, out id)) return id;
            MethodInfo[] ms = t.GetMethods(BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance))
                    .Where(m => m.Name == name && !m.ContainsGenericParameters && !Hidden(m) && !m.IsDefined(typeof(StaticExportAttribute), false))
                    .ToArray();
            id = -1;
            if (ms.Length > 0) { id = groups.Count; groups.Add(new Group { name = name, ms = ms, isStatic = isStatic }); }
            groupIds[key] = id;
            return id;
        }

        static MemberInfo FindMember(Type t, string name, bool isStatic)
        {
            MemberInfo found = null;
            foreach (var m in t.GetMember(name, MemberTypes.Field | MemberTypes.Property, BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance)))
                if (!Hidden(m) && !(m is PropertyInfo && ((PropertyInfo)m).GetIndexParameters().Length > 0)
                    && (found == null || m.DeclaringType.IsSubclassOf(found.DeclaringType))) found = m;
            return found;
        }

        static void SetMember(MemberInfo m, object o, KeraLua.Lua L, int idx)
        {
            var f = m as FieldInfo;
            if (f != null) f.SetValue(o, ToCs(L, idx, f.FieldType));
            else ((PropertyInfo)m).SetValue(o, ToCs(L, idx, ((PropertyInfo)m).PropertyType), null);
        }

        // ---- raw functions behind the prelude (they never raise a Lua error) ----

        static int Index(IntPtr l) { return Member(l, false); }
        static int StaticIndex(IntPtr l) { return Member(l, true); }

        /// <summary>(object or type id, key) -> true, 1, value | true, 2, method group id.</summary>
        static int Member(IntPtr l, bool isStatic)
        {
            var L = LuaState.Get(l);
            try
            {
                object o = isStatic ? null : checkSelf(l);
                Type t = isStatic ? types[(int)L.ToInteger(1)] : o.GetType();
                L.PushBoolean(true);
                if (o is IList && L.IsInteger(2)) { L.PushInteger(1); pushValue(L, ((IList)o)[(int)L.ToInteger(2)]); return 3; }
                MemberInfo m = null;
                int g = -1;
                if (L.Type(2) == LuaType.String)
                {
                    string k = L.ToString(2, false);
                    m = FindMember(t, k, isStatic);
                    if (m == null) g = GroupId(t, k, isStatic);
                }
                if (g >= 0) { L.PushInteger(2); L.PushInteger(g); return 3; }
                L.PushInteger(1);
                pushValue(L, m == null ? null : m is FieldInfo ? ((FieldInfo)m).GetValue(o) : ((PropertyInfo)m).GetValue(o, null));
                return 3;
            }
            catch (TargetInvocationException e) { return error(l, e.InnerException); }
            catch (Exception e) { return error(l, e); }
        }

        static int NewIndex(IntPtr l)
        {
            var L = LuaState.Get(l);
            try
            {
                object o = checkSelf(l);
                var m = L.Type(2) == LuaType.String ? FindMember(o.GetType(), L.ToString(2, false), false) : null;
                if (m == null) throw new Exception(string.Format("{0} has no field or property {1}", o.GetType().Name, L.ToString(2, false)));
                SetMember(m, o, L, 3);
                L.PushBoolean(true);
                return 1;
            }
            catch (TargetInvocationException e) { return error(l, e.InnerException); }
            catch (Exception e) { return error(l, e); }
        }

        /// <summary>(type id, key, value) -> true, whether a static field or property took it.</summary>
        static int StaticNewIndex(IntPtr l)
        {
            var L = LuaState.Get(l);
            try
            {
                var m = L.Type(2) == LuaType.String ? FindMember(types[(int)L.ToInteger(1)], L.ToString(2, false), true) : null;
                if (m != null) SetMember(m, null, L, 3);
                L.PushBoolean(true);
                L.PushBoolean(m != null);
                return 2;
            }
            catch (TargetInvocationException e) { return error(l, e.InnerException); }
            catch (Exception e) { return error(l, e); }
        }

        /// <summary>(group id, [self], args...): the overload whose parameters fit the arguments best.</summary>
        static int Call(IntPtr l)
        {
            var L = LuaState.Get(l);
            try
            {
                var g = groups[(int)L.ToInteger(1)];
                object self = null;
                if (!g.isStatic)
                {
                    self = ToUserObject(L, 2);
                    if (self == null) throw new Exception(g.name + ": call it with ':' on a C# object");
                }
                int first = g.isStatic ? 2 : 3, n = L.GetTop() - first + 1;
                MethodInfo best = null;
                int bestScore = 0;
                foreach (var m in g.ms)
                {
                    int s = Score(L, m.GetParameters(), first, n);
                    if (s > bestScore) { best = m; bestScore = s; }
                }
                if (best == null) throw new Exception(string.Format("{0}: no overload takes these {1} arguments", g.name, n));
                object[] args = Args(L, best.GetParameters(), first, n);
                object ret = best.Invoke(self, args);
                L.PushBoolean(true);
                if (best.ReturnType == typeof(void)) return 1;
                pushValue(L, ret);
                return 2;
            }
            catch (TargetInvocationException e) { return error(l, e.InnerException); }
            catch (Exception e) { return error(l, e); }
        }

        static bool IsParams(ParameterInfo[] ps) { return ps.Length > 0 && ps[ps.Length - 1].IsDefined(typeof(ParamArrayAttribute), false); }

        static int Score(KeraLua.Lua L, ParameterInfo[] ps, int first, int n)
        {
            bool isParams = IsParams(ps);
            int fixedN = isParams ? ps.Length - 1 : ps.Length, score = 1;
            if (n > fixedN && !isParams) return 0;
            for (int i = 0; i < Math.Max(n, fixedN); i++)
            {
                if (i >= n) { if (!ps[i].IsOptional) return 0; continue; }
                int s = Match(L, first + i, i < fixedN ? ps[i].ParameterType : ps[fixedN].ParameterType.GetElementType());
                if (s == 0) return 0;
                score += s;
            }
            return score;
        }

        static object[] Args(KeraLua.Lua L, ParameterInfo[] ps, int first, int n)
        {
            bool isParams = IsParams(ps);
            int fixedN = isParams ? ps.Length - 1 : ps.Length;
            var args = new object[ps.Length];
            for (int i = 0; i < fixedN; i++)
                args[i] = i < n ? ToCs(L, first + i, ps[i].ParameterType) : ps[i].HasDefaultValue ? ps[i].DefaultValue : Type.Missing;
            if (isParams)
            {
                Type e = ps[fixedN].ParameterType.GetElementType();
                var a = Array.CreateInstance(e, Math.Max(0, n - fixedN));
                for (int i = fixedN; i < n; i++) a.SetValue(ToCs(L, first + i, e), i - fixedN);
                args[fixedN] = a;
            }
            return args;
        }

        static int Gc(IntPtr l)
        {
            try
            {
                int h = Marshal.ReadInt32(LuaState.Get(l).ToUserData(1));
                objs[h] = null;
                freeSlots.Push(h);
            }
            catch (Exception) { }
            return 0;
        }

        static int Eq(IntPtr l)
        {
            var L = LuaState.Get(l);
            bool eq = false;
            try { eq = Equals(ToUserObject(L, 1), ToUserObject(L, 2)); } catch (Exception) { }
            L.PushBoolean(eq);
            return 1;
        }

        static int Str(IntPtr l)
        {
            try
            {
                string s = checkSelf(l).ToString();
                LuaState.Get(l).PushBoolean(true);
                LuaState.Get(l).PushString(s);
                return 2;
            }
            catch (Exception e) { return error(l, e); }
        }

        /// <summary>The `require` searcher's source: (name) -> true, bytes or nil.</summary>
        static int Load(IntPtr l)
        {
            var L = LuaState.Get(l);
            try
            {
                var f = S.loaderDelegate;
                byte[] b = f == null ? null : f(L.ToString(1, false));
                L.PushBoolean(true);
                pushValue(L, b);
                return 2;
            }
            catch (Exception e) { return error(l, e); }
        }
    }

    public class LuaDelegation : LuaObject
    {
        public static void checkDelegate<T>(IntPtr l, int p, out T d) where T : class
        {
            d = (T)ToCs(LuaState.Get(l), p, typeof(T));
        }

        /// <summary>A delegate of type dt whose call runs fn with the arguments and converts its first result.</summary>
        internal static Delegate Make(Type dt, LuaFunction fn)
        {
            MethodInfo inv = dt.GetMethod("Invoke");
            var ps = inv.GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            Expression body = Expression.Call(Expression.Constant(fn), typeof(LuaFunction).GetMethod("call"),
                Expression.NewArrayInit(typeof(object), ps.Select(p => (Expression)Expression.Convert(p, typeof(object)))));
            if (inv.ReturnType != typeof(void))
                body = Expression.Convert(Expression.Call(typeof(LuaDelegation).GetMethod("Ret", BindingFlags.NonPublic | BindingFlags.Static),
                    body, Expression.Constant(inv.ReturnType)), inv.ReturnType);
            return Expression.Lambda(dt, body, ps).Compile();
        }

        static object Ret(object v, Type t)
        {
            if (v == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            return t.IsInstanceOfType(v) ? v : Convert.ChangeType(v, t);
        }
    }
}
