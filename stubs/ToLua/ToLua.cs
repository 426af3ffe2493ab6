// Stand-in for ToLua's C# side (namespace LuaInterface) on KeraLua, which runs real Lua 5.4: the
// members that the generated wraps, LuaManager and LuaComponent call. C# objects go to Lua as
// userdata with their registered class's metatable; Vector2 {x,y} and Color {r,g,b,a} as tables.
// A C# function never raises a Lua error itself (a longjmp across managed frames hangs .NET): it
// returns an error marker, which the Lua wrapper around every registered function turns into error().
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using KeraLua;
using UnityEngine;

namespace LuaInterface
{
    public delegate int LuaCSFunction(IntPtr L);

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type) { }
    }

    public class LuaException : Exception
    {
        public LuaException(string message) : base(message) { }
    }

    public class LuaState : IDisposable
    {
        const string Prelude = @"
local MARK, log = ...
local function check(...)
  if select('#', ...) == 2 and (...) == MARK then error(select(2, ...), 2) end
  return ...
end
function tolua_wrap(f) return function(...) return check(f(...)) end end
function tolua_class(mt, get, set, name)
  mt.__index = function(o, k) local g = get[k] if g then return g(o) end return mt[k] end
  mt.__newindex = function(o, k, v)
    local s = set[k] if s then return s(o, v) end
    error('field or property ' .. tostring(k) .. ' does not exist', 2)
  end
  local t = _G
  for p in name:gmatch('([^.]+)%.') do t[p] = t[p] or {} t = t[p] end
  t[name:match('[^.]+$')] = mt
end
function print(...)
  local t = table.pack(...)
  for i = 1, t.n do t[i] = tostring(t[i]) end
  log(table.concat(t, '\t'))
end";
        // Lua holds only pointers to these delegates, so they are kept alive here.
        static readonly List<KeraLua.LuaFunction> functions = new List<KeraLua.LuaFunction>();
        internal readonly Lua L = new Lua();
        internal bool disposed;
        readonly List<string> searchPaths = new List<string>();
        string className;

        public LuaState()
        {
            L.LoadString(Prelude, "tolua");
            L.NewTable();
            L.PushCopy(-1);
            L.SetField((int)LuaRegistry.Index, "tolua_mark");
            PushFunction(Log);
            Run(LuaStatus.OK, 2);
        }

        static int Log(IntPtr L)
        {
            Debug.Log(Lua.FromIntPtr(L).ToString(1, false));
            return 0;
        }

        public void AddSearchPath(string path) => searchPaths.Add(path);

        public void DoFile(string fileName)
        {
            var path = searchPaths.Select(p => Path.Combine(p, fileName)).FirstOrDefault(File.Exists);
            if (path == null) throw new LuaException("cannot open " + fileName);
            Run(L.LoadFile(path), 0);
        }

        /// <summary>Calls the function below nargs arguments on the stack; a Lua error becomes a LuaException.</summary>
        internal void Run(LuaStatus status, int nargs)
        {
            if (status == LuaStatus.OK) status = L.PCall(nargs, 0, 0);
            if (status == LuaStatus.OK) return;
            var message = L.ToString(-1, false);
            L.Pop(1);
            throw new LuaException(message);
        }

        public LuaFunction GetFunction(string name) => L.GetGlobal(name) == LuaType.Function ? new LuaFunction(this, L.Ref(LuaRegistry.Index)) : Pop<LuaFunction>();
        public LuaTable GetTable(string name) => L.GetGlobal(name) == LuaType.Table ? new LuaTable(this, L.Ref(LuaRegistry.Index)) : Pop<LuaTable>();

        T Pop<T>() where T : class { L.Pop(1); return null; }

        void PushFunction(LuaCSFunction f)
        {
            var d = new KeraLua.LuaFunction(f);
            functions.Add(d);
            L.PushCFunction(d);
        }

        void PushWrapped(LuaCSFunction f)
        {
            L.GetGlobal("tolua_wrap");
            PushFunction(f);
            L.PCall(1, 1, 0);
        }

        /// <summary>
        /// baseType and name are ignored here: the Lua name is always the C# full name and a
        /// class's table does not reach its base's members, where ToLua links the base metatable
        /// and uses name when given.
        /// </summary>
        public void BeginClass(Type t, Type baseType, string name = null)
        {
            className = t.FullName;
            L.NewMetaTable("tolua:" + className);
            L.NewTable();
            L.NewTable();
        }

        /// <summary>The stack holds the metatable, the getters and the setters of the class.</summary>
        public void RegFunction(string name, LuaCSFunction func)
        {
            PushWrapped(func);
            L.SetField(-4, name);
        }

        public void RegVar(string name, LuaCSFunction get, LuaCSFunction set)
        {
            PushWrapped(get);
            L.SetField(-3, name);
            if (set == null) return;
            PushWrapped(set);
            L.SetField(-2, name);
        }

        public void EndClass()
        {
            L.GetGlobal("tolua_class");
            L.Rotate(-4, 1);
            L.PushString(className);
            Run(LuaStatus.OK, 4);
        }

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            L.Close();
        }
    }

    public abstract class LuaBaseRef : IDisposable
    {
        internal readonly LuaState state;
        internal int reference;

        internal LuaBaseRef(LuaState state, int reference)
        {
            this.state = state;
            this.reference = reference;
        }

        internal Lua Push()
        {
            state.L.RawGetInteger(LuaRegistry.Index, reference);
            return state.L;
        }

        public void Dispose()
        {
            if (reference != 0 && !state.disposed) state.L.Unref(LuaRegistry.Index, reference);
            reference = 0;
        }
    }

    public class LuaFunction : LuaBaseRef
    {
        internal LuaFunction(LuaState state, int reference) : base(state, reference) { }

        public void Call(params object[] args)
        {
            var l = Push();
            foreach (var a in args) ToLua.Push(l, a);
            state.Run(LuaStatus.OK, args.Length);
        }
    }

    public class LuaTable : LuaBaseRef
    {
        internal LuaTable(LuaState state, int reference) : base(state, reference) { }

        public LuaFunction GetLuaFunction(string name)
        {
            var l = Push();
            var f = l.GetField(-1, name) == LuaType.Function ? new LuaFunction(state, l.Ref(LuaRegistry.Index)) : null;
            l.Pop(f == null ? 2 : 1);
            return f;
        }

        public object this[string key]
        {
            get
            {
                var l = Push();
                l.GetField(-1, key);
                var v = ToLua.ToVar(l, -1);
                l.Pop(2);
                return v;
            }
        }
    }

    public static class ToLua
    {
        internal static Lua S(IntPtr L) => Lua.FromIntPtr(L);

        public static void Push(IntPtr L, object o) => Push(S(L), o);

        internal static void Push(Lua l, object o)
        {
            switch (o)
            {
                case null: l.PushNil(); break;
                case bool b: l.PushBoolean(b); break;
                case string s: l.PushString(s); break;
                case int _: case long _: case float _: case double _: l.PushNumber(Convert.ToDouble(o)); break;
                case Vector2 v: l.NewTable(); Set(l, "x", v.x); Set(l, "y", v.y); break;
                case Color c: l.NewTable(); Set(l, "r", c.r); Set(l, "g", c.g); Set(l, "b", c.b); Set(l, "a", c.a); break;
                case LuaBaseRef r: r.Push(); break;
                default:
                    // Handles are never freed: a stand-in's objects live as long as the process.
                    Marshal.WriteIntPtr(l.NewUserData(IntPtr.Size), GCHandle.ToIntPtr(GCHandle.Alloc(o)));
                    for (var t = o.GetType(); t != null; t = t.BaseType)
                    {
                        if (l.GetMetaTable("tolua:" + t.FullName) != LuaType.Nil) { l.SetMetaTable(-2); break; }
                        l.Pop(1);
                    }
                    break;
            }
        }

        static void Set(Lua l, string key, double v)
        {
            l.PushNumber(v);
            l.SetField(-2, key);
        }

        static float Get(Lua l, int i, string key, float missing = 0)
        {
            if (l.Type(i) != LuaType.Table) throw new LuaException("table expected, got " + l.TypeName(i));
            l.GetField(i, key);
            var v = l.ToNumberX(-1) ?? missing;
            l.Pop(1);
            return (float)v;
        }

        internal static object ToVar(Lua l, int i)
        {
            switch (l.Type(i))
            {
                case LuaType.Boolean: return l.ToBoolean(i);
                case LuaType.Number: return l.ToNumber(i);
                case LuaType.String: return l.ToString(i, false);
                case LuaType.UserData:
                    var o = GCHandle.FromIntPtr(Marshal.ReadIntPtr(l.ToUserData(i))).Target;
                    // A destroyed engine object reads as nil, as Unity's null check sees it.
                    return o is UnityEngine.Object u && !u ? null : o;
                // Tables and functions read as null here, where ToLua gives a LuaTable or
                // LuaFunction.
                default: return null;
            }
        }

        public static object ToObject(IntPtr L, int i) => ToVar(S(L), i);

        public static object CheckObject<T>(IntPtr L, int i)
        {
            // nil fails here, while ToLua's CheckObject returns null for nil.
            var o = ToObject(L, i);
            if (o is T) return o;
            throw new LuaException("bad argument #" + i + " (" + typeof(T).FullName + " expected, got " + S(L).TypeName(i) + ")");
        }

        public static void CheckArgsCount(IntPtr L, int count)
        {
            int n = S(L).GetTop();
            if (n != count) throw new LuaException("no overload for method takes '" + n + "' arguments");
        }

        public static Vector2 ToVector2(IntPtr L, int i) => new Vector2(Get(S(L), i, "x"), Get(S(L), i, "y"));

        public static Color ToColor(IntPtr L, int i)
        {
            var l = S(L);
            return new Color(Get(l, i, "r"), Get(l, i, "g"), Get(l, i, "b"), Get(l, i, "a", 1));
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int op_ToString(IntPtr L)
        {
            S(L).PushString(ToObject(L, 1)?.ToString() ?? "null");
            return 1;
        }
    }

    public static class LuaDLL
    {
        public static int lua_gettop(IntPtr L) => ToLua.S(L).GetTop();
        public static void lua_pushboolean(IntPtr L, bool value) => ToLua.S(L).PushBoolean(value);

        public static bool luaL_checkboolean(IntPtr L, int i)
        {
            var l = ToLua.S(L);
            if (l.Type(i) != LuaType.Boolean) throw new LuaException("bad argument #" + i + " (boolean expected, got " + l.TypeName(i) + ")");
            return l.ToBoolean(i);
        }

        /// <summary>Returns the error marker and the message; the Lua wrapper raises the error.</summary>
        public static int luaL_throw(IntPtr L, string message)
        {
            var l = ToLua.S(L);
            l.GetField(LuaRegistry.Index, "tolua_mark");
            l.PushString(message);
            return 2;
        }

        /// <summary>A nil receiver is reported with the given message, anything else with the exception's.</summary>
        public static int toluaL_exception(IntPtr L, Exception e, object o, string message = null)
        {
            return luaL_throw(L, o == null && message != null ? message : e.Message);
        }
    }

    public static class TypeChecker
    {
        public static bool CheckTypes<T>(IntPtr L, int pos) => CheckType(typeof(T), L, pos);
        public static bool CheckTypes<T1, T2>(IntPtr L, int pos) => CheckType(typeof(T1), L, pos) && CheckType(typeof(T2), L, pos + 1);

        static bool CheckType(Type t, IntPtr L, int pos)
        {
            if (t != typeof(Color) && t != typeof(Color32)) return t.IsInstanceOfType(ToLua.ToObject(L, pos));
            var l = ToLua.S(L);
            if (l.Type(pos) != LuaType.Table) return false;
            bool ok = l.GetField(pos, "r") == LuaType.Number;
            l.Pop(1);
            return ok;
        }
    }

    public static class StackTraits<T>
    {
        public static T To(IntPtr L, int pos) => (T)(typeof(T) == typeof(Color32) ? (Color32)ToLua.ToColor(L, pos) : ToLua.ToObject(L, pos));
    }
}
