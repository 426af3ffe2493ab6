/*
 * Checks the Lua bindings through a shared script: the uGUI and render components forward pointer,
 * drag and render messages to the Lua table named in _name, Lua reads, writes and compares
 * ExtendImage values, and Gradient colours a mesh when Lua calls it. Lua errors caught by pcall
 * stay inside Lua and are saved in the global R; an uncaught one reaches C# as a LuaException.
 * Each test starts Lua with Game.StartLua before it calls Lua functions.
 */
using LuaFramework;
using LuaInterface;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class LuaTests
{
    /// <summary>
    /// Each Rec handler must be called with Rec as self; it stores its first argument in Got (true
    /// when there is none) and its second in Got.last, and the other functions put their results in
    /// the global R.
    /// </summary>
    const string Script = @"
function Main() end
Got = {}
Rec = {}
for _, n in ipairs({'OnPointerDown', 'OnPointerUp', 'OnPointerEnter', 'OnPointerExit', 'OnPointerClick',
                    'OnBeginDrag', 'OnDrag', 'OnEndDrag', 'OnBecameVisible', 'OnRenderImage'}) do
  Rec[n] = function(self, a, b) assert(self == Rec) Got[n] = a or true Got.last = b end
end
function ExtendTest(a, a2, b)
  R = { x = a.extend.x, same = (a == a2), other = (a == b) }
  a.extend = { x = 3, y = 4 }
end
function Index(img) R.err = select(2, pcall(function() return img.extend end)) end
function GradientTest(g, mesh, flip)
  g:SetColors({ r = 1, g = 0, b = 0, a = 1 }, { r = 0, g = 0, b = 1, a = 1 })
  if flip then g.isTopToBottom = false end
  g:ModifyMesh(mesh)
end
function Bad(g)
  R = { colors = select(2, pcall(g.SetColors, g, 1, 2)), flag = select(2, pcall(function() g.isTopToBottom = 1 end)) }
end
function Boom() error('boom') end";

    /// <summary>
    /// Both read global Lua tables by key and give null for a key that is not set.
    /// </summary>
    static object Got(string key) => LuaManager.Instance.GetTable("Got")[key];
    static object R(string key) => LuaManager.Instance.GetTable("R")[key];

    /// <summary>Set up inactive, as a prefab sets _name before Awake.</summary>
    static T Component<T>(string table) where T : LuaComponent
    {
        var go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        var c = go.AddComponent<T>();
        c._name = table;
        go.SetActive(true);
        return c;
    }

    [Fact]
    public void UguiComponentsCallTheirTablesHandlers()
    {
        Game.Start();
        // Made before Lua starts: its later OnPointerDown does not reach Rec, so Got stays empty,
        // like the one with an empty table name.
        var early = Component<LuaUGUIComponent>("Rec");
        Game.StartLua(Script);
        var unbound = Component<LuaUGUIPointerAndDragerComponent>("");
        early.OnPointerDown(new PointerEventData());
        unbound.OnPointerDown(new PointerEventData());
        unbound.OnDrag(new PointerEventData());
        Assert.Null(Got("OnPointerDown"));
        Assert.Null(Got("OnDrag"));

        var pointer = new[] { "OnPointerDown", "OnPointerUp", "OnPointerEnter", "OnPointerExit", "OnPointerClick" };
        var drag = new[] { "OnBeginDrag", "OnDrag", "OnEndDrag" };
        foreach (var (component, events) in new (LuaComponent, string[])[]
        {
            (Component<LuaUGUIComponent>("Rec"), pointer),
            (Component<LuaUGUIDragerComponent>("Rec"), drag),
            (Component<LuaUGUIPointerAndDragerComponent>("Rec"), [.. pointer, .. drag]),
        })
        {
            foreach (var e in events)
            {
                var data = new PointerEventData();
                // The EventSystem reaches a component only through the handler interface it declares.
                var handler = component.GetType().GetInterface("I" + e[2..] + "Handler");
                Assert.True(handler != null, e);
                handler.GetMethod(e).Invoke(component, [data]);
                // The very PointerEventData object reaches Lua as the handler's first argument.
                Assert.Same(data, Got(e));
            }
        }
    }

    [Fact]
    public void RenderMessagesReachTheTable()
    {
        Game.Start();
        Game.StartLua(Script);
        var render = Component<LuaRenderComponent>("Rec");
        // No argument is passed, so the handler stores true.
        render.gameObject.SendMessage("OnBecameVisible");
        Assert.Equal(true, Got("OnBecameVisible"));
        RenderTexture src = new RenderTexture(), dest = new RenderTexture();
        // Sent by reflection, as the engine does, since the method need not be public; src arrives
        // as the first argument and dest as the second, which lands in Got.last.
        Game.Send(render, "OnRenderImage", src, dest);
        Assert.Same(src, Got("OnRenderImage"));
        Assert.Same(dest, Got("last"));
    }

    [Fact]
    public void LuaReadsWritesAndComparesExtendImages()
    {
        Game.Start();
        Game.StartLua(Script);
        var a = new GameObject("A").AddComponent<ExtendImage>();
        var b = new GameObject("B").AddComponent<ExtendImage>();
        a.extend = new Vector2(1, 2);
        LuaManager.Instance.CallFunction("ExtendTest", a, a, b);
        // Lua numbers come back to C# as doubles, so the x value 1 reads as 1.0.
        Assert.Equal(1.0, R("x"));
        // The same component passed twice compares equal in Lua, while two different ones do not.
        Assert.Equal(true, R("same"));
        Assert.Equal(false, R("other"));
        // The table {x = 3, y = 4} written from Lua is converted back to a Vector2.
        Assert.Equal(new Vector2(3, 4), a.extend);

        // Destroy takes effect during the next frame; after it Lua sees the component as nil, so
        // indexing extend fails inside pcall and the message ends up in R.err.
        Object.Destroy(a.gameObject);
        Game.Frames(1);
        LuaManager.Instance.CallFunction("Index", a);
        Assert.EndsWith("attempt to index extend on a nil value", (string)R("err"));
    }

    [Fact]
    public void LuaColoursAMeshThroughGradientAndErrorsStayInLua()
    {
        Game.Start();
        Game.StartLua(Script);
        var gradient = new GameObject("G").AddComponent<Gradient>();
        // Vertices at y 10 and y -10, with no colours yet; with isTopToBottom left as it is, the
        // upper one gets the first colour, red.
        var mesh = new Mesh { vertices = new[] { new Vector3(0, 10, 0), new Vector3(0, -10, 0) } };
        Color32 red = new Color32(255, 0, 0, 255), blue = new Color32(0, 0, 255, 255);
        LuaManager.Instance.CallFunction("GradientTest", gradient, mesh, false);
        Assert.Equal(new[] { red, blue }, mesh.colors32);
        // Passing true sets isTopToBottom to false, which swaps the colours to blue on top and red
        // below.
        LuaManager.Instance.CallFunction("GradientTest", gradient, mesh, true);
        Assert.Equal(new[] { blue, red }, mesh.colors32);

        LuaManager.Instance.CallFunction("Bad", gradient);
        // Both errors happen inside pcall, so CallFunction returns normally and the messages are
        // saved in R; the failed assignment of 1 leaves isTopToBottom false.
        Assert.EndsWith("invalid arguments to method: UnityEngine.UI.Gradient.SetColors", (string)R("colors"));
        Assert.Contains("boolean expected", (string)R("flag"));
        Assert.False(gradient.isTopToBottom);
        // Boom's error is not caught in Lua, so it surfaces in C# as a LuaException.
        Assert.Throws<LuaException>(() => LuaManager.Instance.CallFunction("Boom"));
    }
}
