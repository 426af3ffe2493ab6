/*
 * Exposes the UI Gradient mesh effect to Lua through ToLua, registering it as a subclass of
 * BaseMeshEffect with two methods, an equality metamethod and the isTopToBottom property.
 * Overloaded C# methods are resolved at call time: each callback reads the stack size with
 * lua_gettop, tests the argument types and picks the matching overload, or raises a Lua error
 * naming the method. Results are pushed onto the Lua stack and the callback returns how many it
 * pushed. Exceptions are caught and passed to toluaL_exception.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Gradient = UnityEngine.UI.Gradient;

public class UnityEngine_UI_GradientWrap
{
	public static void Register(LuaInterface.LuaState L)
	{
		L.BeginClass(typeof(Gradient), typeof(BaseMeshEffect), null);
		L.RegFunction("SetColors", new LuaInterface.LuaCSFunction(UnityEngine_UI_GradientWrap.SetColors));
		L.RegFunction("ModifyMesh", new LuaInterface.LuaCSFunction(UnityEngine_UI_GradientWrap.ModifyMesh));
		L.RegFunction("__eq", new LuaInterface.LuaCSFunction(UnityEngine_UI_GradientWrap.op_Equality));
		L.RegFunction("__tostring", new LuaInterface.LuaCSFunction(LuaInterface.ToLua.op_ToString));
		L.RegVar("isTopToBottom", new LuaInterface.LuaCSFunction(UnityEngine_UI_GradientWrap.get_isTopToBottom), new LuaInterface.LuaCSFunction(UnityEngine_UI_GradientWrap.set_isTopToBottom));
		L.EndClass();
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int SetColors(System.IntPtr L)
	{
		int result;
		try
		{
			int num = LuaInterface.LuaDLL.lua_gettop(L);
			// Three slots are the instance plus two colors; CheckTypes starting at index 2 tests
			// slots 2 and 3. The Color overload is tried first, so arguments that pass both checks
			// take this branch.
			if (num == 3 && LuaInterface.TypeChecker.CheckTypes<Color, Color>(L, 2))
			{
				Gradient gradient = (Gradient)LuaInterface.ToLua.CheckObject<Gradient>(L, 1);
				Color c = LuaInterface.ToLua.ToColor(L, 2);
				Color color = LuaInterface.ToLua.ToColor(L, 3);
				gradient.SetColors(c, color);
				result = 0;
			}
			else if (num == 3 && LuaInterface.TypeChecker.CheckTypes<Color32, Color32>(L, 2))
			{
				Gradient gradient = (Gradient)LuaInterface.ToLua.CheckObject<Gradient>(L, 1);
				Color32 c = LuaInterface.StackTraits<Color32>.To(L, 2);
				Color32 color = LuaInterface.StackTraits<Color32>.To(L, 3);
				gradient.SetColors(c, color);
				result = 0;
			}
			else
			{
				// Any other count, such as a call with one color giving two slots, ends here with
				// an error naming the method.
				result = LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to method: UnityEngine.UI.Gradient.SetColors");
			}
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int ModifyMesh(System.IntPtr L)
	{
		int result;
		try
		{
			int num = LuaInterface.LuaDLL.lua_gettop(L);
			// Two slots are the instance plus the mesh argument; Mesh is checked before
			// VertexHelper.
			if (num == 2 && LuaInterface.TypeChecker.CheckTypes<Mesh>(L, 2))
			{
				Gradient gradient = (Gradient)LuaInterface.ToLua.CheckObject<Gradient>(L, 1);
				Mesh mesh = (Mesh)LuaInterface.ToLua.ToObject(L, 2);
				gradient.ModifyMesh(mesh);
				result = 0;
			}
			else if (num == 2 && LuaInterface.TypeChecker.CheckTypes<VertexHelper>(L, 2))
			{
				Gradient gradient = (Gradient)LuaInterface.ToLua.CheckObject<Gradient>(L, 1);
				VertexHelper vh = (VertexHelper)LuaInterface.ToLua.ToObject(L, 2);
				gradient.ModifyMesh(vh);
				result = 0;
			}
			else
			{
				// Wrong counts or argument types of neither kind raise this error.
				result = LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to method: UnityEngine.UI.Gradient.ModifyMesh");
			}
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int op_Equality(System.IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			UnityEngine.Object x = (UnityEngine.Object)LuaInterface.ToLua.ToObject(L, 1);
			UnityEngine.Object y = (UnityEngine.Object)LuaInterface.ToLua.ToObject(L, 2);
			// Comparing as UnityEngine.Object uses Unity's overloaded equality operator.
			bool b = x == y;
			LuaInterface.LuaDLL.lua_pushboolean(L, b);
			result = 1;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int get_isTopToBottom(System.IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			// No argument count check is made; obj is kept outside the try so the catch can pass
			// it with the nil-index message.
			obj = LuaInterface.ToLua.ToObject(L, 1);
			Gradient gradient = (Gradient)obj;
			bool isTopToBottom = gradient.isTopToBottom;
			LuaInterface.LuaDLL.lua_pushboolean(L, isTopToBottom);
			result = 1;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, obj, "attempt to index isTopToBottom on a nil value");
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int set_isTopToBottom(System.IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			Gradient gradient = (Gradient)obj;
			// luaL_checkboolean requires slot 2 to hold a Lua boolean.
			bool isTopToBottom = LuaInterface.LuaDLL.luaL_checkboolean(L, 2);
			gradient.isTopToBottom = isTopToBottom;
			// Returns zero because an assignment pushes nothing back to Lua.
			result = 0;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, obj, "attempt to index isTopToBottom on a nil value");
		}
		return result;
	}
}
