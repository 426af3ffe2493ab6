/*
 * Relays the five uGUI pointer events this object receives from the EventSystem to same-named
 * functions in the component's Lua table, passing the table and the PointerEventData. Each handler
 * checks the inherited _name, LuaManager.IsInited and _table before looking the function up, then
 * calls it and disposes the handle; if the function is absent, the event is ignored.
 */
using LuaInterface;
using UnityEngine;
using UnityEngine.EventSystems;

namespace LuaFramework
{
    /// <summary>
    /// Implementing IPointerDownHandler alongside IPointerUpHandler matters, because Unity's event
    /// system only sends pointer up to an object that handled the press.
    /// </summary>
    public class LuaUGUIComponent : LuaComponent,
        IPointerUpHandler,
        IPointerDownHandler,
        IPointerEnterHandler,
        IPointerExitHandler,
        IPointerClickHandler
    {
        public void OnPointerUp(PointerEventData eventData)
        {
            if (!string.IsNullOrEmpty(_name))
            {
                if (LuaManager.IsInited == false) return;
                if (_table == null) return;
                LuaFunction func = _table.GetLuaFunction("OnPointerUp");
                if (func != null)
                {
                    // eventData is passed straight through, so Lua reads position, button and
                    // press state from the same object Unity filled in.
                    func.Call(_table, eventData);
                    func.Dispose();
                    func = null;
                }
            }
        }
        public void OnPointerDown(PointerEventData eventData)
        {
            if (!string.IsNullOrEmpty(_name))
            {
                if (LuaManager.IsInited == false) return;
                if (_table == null) return;
                LuaFunction func = _table.GetLuaFunction("OnPointerDown");
                if (func != null)
                {
                    func.Call(_table, eventData);
                    func.Dispose();
                    func = null;
                }
            }
        }
        public void OnPointerEnter(PointerEventData eventData)
        {
            if (!string.IsNullOrEmpty(_name))
            {
                if (LuaManager.IsInited == false) return;
                if (_table == null) return;
                LuaFunction func = _table.GetLuaFunction("OnPointerEnter");
                if (func != null)
                {
                    func.Call(_table, eventData);
                    func.Dispose();
                    func = null;
                }
            }
        }
        public void OnPointerExit(PointerEventData eventData)
        {
            if (!string.IsNullOrEmpty(_name))
            {
                if (LuaManager.IsInited == false) return;
                if (_table == null) return;
                LuaFunction func = _table.GetLuaFunction("OnPointerExit");
                if (func != null)
                {
                    func.Call(_table, eventData);
                    func.Dispose();
                    func = null;
                }
            }
        }
        /// <summary>
        /// A click arrives after pointer up, and only when press and release land on the same
        /// object.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (!string.IsNullOrEmpty(_name))
            {
                if (LuaManager.IsInited == false) return;
                if (_table == null) return;
                LuaFunction func = _table.GetLuaFunction("OnPointerClick");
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
