/*
 * Forwards Unity's visibility and rendering callbacks on this object to same-named functions in
 * the component's Lua table. Every handler follows one pattern: it does nothing unless the
 * inherited _name is non-empty, LuaManager reports it is initialized and _table is set. It then
 * looks the function up by its callback name, calls it with the table as first argument and
 * releases the handle. If the Lua table defines none of these functions, every callback does
 * nothing, and each function it does define is looked up again on every event.
 */
using UnityEngine;
using LuaInterface;

namespace LuaFramework
{
    public class LuaRenderComponent: LuaComponent
    {
        /// <summary>
        /// When the renderer became visible by any camera.
        /// </summary>
        void OnBecameVisible()
        {
            if (!string.IsNullOrEmpty(_name))
            {
                // The guards run in this order so that no lookup reaches Lua before the manager is
                // ready; an early return only skips this event, and the event is not retried
                // later.
                if (LuaManager.IsInited == false) return;
                if (_table == null) return;
                // The lookup string must match the Lua function name exactly; a missing function
                // comes back as null and the event is dropped.
                LuaFunction func = _table.GetLuaFunction("OnBecameVisible");
                if (func != null) {
                    // Passing _table first lets a Lua function declared with colon syntax receive
                    // it as self.
                    func.Call(_table);
                    // Dispose releases the handle obtained from GetLuaFunction, so the next event
                    // performs its own lookup.
                    func.Dispose();
                    func = null;
                }
            }
        }

        /// <summary>
        /// When the renderer is no longer visible by any camera.
        /// </summary>
        void OnBecameInvisible()
        {
            if (!string.IsNullOrEmpty(_name))
            {
                if (LuaManager.IsInited == false) return;
                if (_table == null) return;
                LuaFunction func = _table.GetLuaFunction("OnBecameInvisible");
                if (func != null) {
                    func.Call(_table);
                    func.Dispose();
                    func = null;
                }
            }
        }

		/// <summary>
		/// Unity sends OnPreCull, OnPreRender and OnPostRender only to scripts on a camera's
		/// object, so these three reach Lua only when this component sits beside a Camera.
		/// </summary>
		void OnPostRender()
		{
			if (!string.IsNullOrEmpty(_name))
            {
                if (LuaManager.IsInited == false) return;
                if (_table == null) return;
                LuaFunction func = _table.GetLuaFunction("OnPostRender");
                if (func != null) {
                    func.Call(_table);
                    func.Dispose();
                    func = null;
                }
            }
		}

		void OnPreRender()
		{
			if (!string.IsNullOrEmpty(_name))
            {
                if (LuaManager.IsInited == false) return;
                if (_table == null) return;
                LuaFunction func = _table.GetLuaFunction("OnPreRender");
                if (func != null) {
                    func.Call(_table);
                    func.Dispose();
                    func = null;
                }
            }
		}

		void OnPreCull()
		{
			if (!string.IsNullOrEmpty(_name))
            {
                if (LuaManager.IsInited == false) return;
                if (_table == null) return;
                LuaFunction func = _table.GetLuaFunction("OnPreCull");
                if (func != null) {
                    func.Call(_table);
                    func.Dispose();
                    func = null;
                }
            }
		}

		/// <summary>
		/// Called once for each camera that is about to render this object, so Lua may see it
		/// several times per frame.
		/// </summary>
		void OnWillRenderObject()
		{
			if (!string.IsNullOrEmpty(_name))
            {
                if (LuaManager.IsInited == false) return;
                if (_table == null) return;
                LuaFunction func = _table.GetLuaFunction("OnWillRenderObject");
                if (func != null) {
                    func.Call(_table);
                    func.Dispose();
                    func = null;
                }
            }
		}

		/// <summary>
		/// Runs after a camera has rendered the scene, once for each camera.
		/// </summary>
		void OnRenderObject()
		{
			if (!string.IsNullOrEmpty(_name))
            {
                if (LuaManager.IsInited == false) return;
                if (_table == null) return;
                LuaFunction func = _table.GetLuaFunction("OnRenderObject");
                if (func != null) {
                    func.Call(_table);
                    func.Dispose();
                    func = null;
                }
            }
		}

		void OnRenderImage(RenderTexture src,RenderTexture dest)
		{
			if (!string.IsNullOrEmpty(_name))
            {
                if(LuaManager.IsInited == false)return;
                if (_table == null)return;
                LuaFunction func = _table.GetLuaFunction("OnRenderImage");
                if (func != null) {
                    // Lua receives the source and destination render textures after the table;
                    // writing the result into dest is left to the Lua function.
                    func.Call(_table, src, dest);
                    func.Dispose();
                    func = null;
                }
            }
		}
    }
}
