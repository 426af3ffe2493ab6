/*
 * Relays uGUI drag events from the EventSystem to OnBeginDrag, OnDrag and OnEndDrag functions in
 * the component's Lua table, passing the table and the PointerEventData. Each handler applies the
 * same _name, LuaManager.IsInited and _table checks as the other Lua components.
 */
using LuaInterface;
using UnityEngine;
using UnityEngine.EventSystems;

namespace LuaFramework
{
    public class LuaUGUIDragerComponent : LuaComponent,
        IBeginDragHandler,
        IDragHandler,
        IEndDragHandler
    {
        public void OnBeginDrag(PointerEventData eventData)
        {
            if (!string.IsNullOrEmpty(_name))
            {
                if (LuaManager.IsInited == false) return;
                if (_table == null) return;
                LuaFunction func = _table.GetLuaFunction("OnBeginDrag");
                if (func != null)
                {
                    func.Call(_table, eventData);
                    func.Dispose();
                    func = null;
                }
            }
        }
        /// <summary>
        /// Runs each time the pointer moves during a drag, so the lookup here and the Lua work
        /// repeat at that rate.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
            if (!string.IsNullOrEmpty(_name))
            {
                if (LuaManager.IsInited == false) return;
                if (_table == null) return;
                LuaFunction func = _table.GetLuaFunction("OnDrag");
                if (func != null)
                {
                    func.Call(_table, eventData);
                    func.Dispose();
                    func = null;
                }
            }
        }
        public void OnEndDrag(PointerEventData eventData)
        {
            if (!string.IsNullOrEmpty(_name))
            {
                if (LuaManager.IsInited == false) return;
                if (_table == null) return;
                LuaFunction func = _table.GetLuaFunction("OnEndDrag");
                if (func != null)
                {
                    func.Call(_table, eventData);
                    func.Dispose();
                    func = null;
                }
            }
        }
    }
}
