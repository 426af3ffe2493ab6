using LuaInterface;

/// <summary>
/// Registers the generated wraps, so that Lua reaches their classes.
/// </summary>
public static class LuaBinder
{
    public static void Bind(LuaState L)
    {
        UnityEngine_UI_ExtendImageWrap.Register(L);
        UnityEngine_UI_GradientWrap.Register(L);
    }
}
