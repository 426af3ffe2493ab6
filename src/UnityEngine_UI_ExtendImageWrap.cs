/*
 * Exposes ExtendImage to Lua through the ToLua binding layer: Register declares the class as a
 * subclass of Image and maps Lua names to the static callbacks below. Each callback reads its
 * arguments from the Lua stack, calls the C# member, pushes any result and returns how many values
 * it pushed; exceptions are caught and handed to toluaL_exception.
 */
using System;
using UnityEngine.UI;

public class UnityEngine_UI_ExtendImageWrap
{
	public static void Register(LuaInterface.LuaState L)
	{
		L.BeginClass(typeof(ExtendImage), typeof(Image), null);
		L.RegFunction("SetNativeSize", new LuaInterface.LuaCSFunction(UnityEngine_UI_ExtendImageWrap.SetNativeSize));
		L.RegFunction("__eq", new LuaInterface.LuaCSFunction(UnityEngine_UI_ExtendImageWrap.op_Equality));
		L.RegFunction("__tostring", new LuaInterface.LuaCSFunction(LuaInterface.ToLua.op_ToString));
		// The getter and setter pair makes reads and assignments of extend in Lua route through
		// get_extend and set_extend.
		L.RegVar("extend", new LuaInterface.LuaCSFunction(UnityEngine_UI_ExtendImageWrap.get_extend), new LuaInterface.LuaCSFunction(UnityEngine_UI_ExtendImageWrap.set_extend));
		L.EndClass();
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int SetNativeSize(System.IntPtr L)
	{
		int result;
		try
		{
			// Exactly one stack slot is accepted, the instance itself, as in a Lua colon call with
			// no arguments.
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			ExtendImage extendImage = (ExtendImage)LuaInterface.ToLua.CheckObject<ExtendImage>(L, 1);
			extendImage.SetNativeSize();
			// Zero results because SetNativeSize returns nothing to Lua.
			result = 0;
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
			// Both sides are typed as UnityEngine.Object, so Unity's overloaded equality operator
			// is used rather than plain reference comparison.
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
	private static int get_extend(System.IntPtr L)
	{
		// obj is declared outside the try so the catch block can pass it to toluaL_exception
		// together with the nil-index message.
		object obj = null;
		int result;
		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			ExtendImage extendImage = (ExtendImage)obj;
			UnityEngine.Vector2 extend = extendImage.extend;
			// Pushes the Vector2 value and returns one result.
			LuaInterface.ToLua.Push(L, extend);
			result = 1;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, obj, "attempt to index extend on a nil value");
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int set_extend(System.IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			ExtendImage extendImage = (ExtendImage)obj;
			// Slot 2 holds the new value; slot 1 is the instance being assigned to.
			UnityEngine.Vector2 extend = LuaInterface.ToLua.ToVector2(L, 2);
			extendImage.extend = extend;
			result = 0;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, obj, "attempt to index extend on a nil value");
		}
		return result;
	}
}
