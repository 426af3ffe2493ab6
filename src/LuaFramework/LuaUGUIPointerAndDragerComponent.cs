/*
 * Covers the same pointer events as LuaUGUIComponent and the same drag events as
 * LuaUGUIDragerComponent, forwarding all eight uGUI events to same-named functions in the
 * component's Lua table. Each handler repeats one pattern: return unless the inherited _name is
 * non-empty, LuaManager.IsInited is true and _table is set. Otherwise it fetches the function by
 * event name, calls it with the table and the PointerEventData, and disposes the handle. Events
 * whose Lua function is missing are ignored, so the Lua side can define only the ones it needs.
 */
using LuaInterface;
using UnityEngine;
using UnityEngine.EventSystems;

namespace LuaFramework
{
    /// <summary>
    /// Because this one object handles both press and drag, it sees the whole gesture: typically
    /// pointer down, begin drag, repeated drag, then on release pointer up and possibly click
    /// before end drag.
    /// </summary>
    public class LuaUGUIPointerAndDragerComponent : LuaComponent,
        IPointerUpHandler,
        IPointerDownHandler,
        IPointerEnterHandler,
        IPointerExitHandler,
        IPointerClickHandler,
        IBeginDragHandler,
        IDragHandler,
        IEndDragHandler
    {
        public void OnPointerUp(PointerEventData eventData)
        {
            // An empty _name disables every handler on this component, not only this one.
            if (!string.IsNullOrEmpty(_name))
            {
                if (LuaManager.IsInited == false) return;
                if (_table == null) return;
                // Each event name string must match its Lua function name; a mismatch silently
                // drops the event, since null is treated as not defined.
                LuaFunction func = _table.GetLuaFunction("OnPointerUp");
                if (func != null)
                {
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
        /// <summary>
        /// Begin drag only fires once the pointer has moved past the EventSystem's drag threshold
        /// after the press.
        /// </summary>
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
                    // End drag is sent once, when the press that started the drag is released,
                    // even if the pointer is no longer over this object.
                    func.Call(_table, eventData);
                    func.Dispose();
                    func = null;
                }
            }
        }
    }
}
