using LuaInterface;
using UnityEngine;

namespace LuaFramework
{
    /// <summary>
    /// Runs the Lua main app: Awake makes the Lua state, binds the wraps, loads Main.lua from
    /// persistentDataPath/mainapp/lua and calls its global Main.
    /// </summary>
    public class LuaManager : MonoBehaviour
    {
        /// <summary>Null while none runs.</summary>
        public static LuaManager Instance { get; private set; }
        public static bool IsInited { get; private set; }
        private LuaState lua;

        void Awake()
        {
            Instance = this;
            lua = new LuaState();
            LuaBinder.Bind(lua);
            lua.AddSearchPath(Application.persistentDataPath + "/mainapp/lua");
            lua.DoFile("Main.lua");
            CallFunction("Main");
            IsInited = true;
        }

        /// <summary>Calls the global Lua function of that name; does nothing when there is none.</summary>
        public void CallFunction(string funcName, params object[] args)
        {
            LuaFunction func = lua == null ? null : lua.GetFunction(funcName);
            if (func == null) return;
            func.Call(args);
            func.Dispose();
        }

        public LuaTable GetTable(string tableName)
        {
            return lua.GetTable(tableName);
        }

        public void Close()
        {
            if (lua != null) lua.Dispose();
            lua = null;
            IsInited = false;
        }

        void OnDestroy()
        {
            if (Instance != this) return;
            Close();
            Instance = null;
        }
    }
}
