using LuaInterface;
using UnityEngine;

namespace LuaFramework
{
    /// <summary>
    /// Base of the components that forward engine events to the global Lua table named _name,
    /// bound in Awake when LuaManager is inited.
    /// </summary>
    public class LuaComponent : MonoBehaviour
    {
        public string _name;
        protected LuaTable _table;

        protected void Awake()
        {
            if (LuaManager.IsInited && !string.IsNullOrEmpty(_name))
            {
                _table = LuaManager.Instance.GetTable(_name);
            }
        }

        protected void OnDestroy()
        {
            if (_table != null) _table.Dispose();
            _table = null;
        }
    }
}
