// UI tests: the UI components and Lua UI helpers on the engine stand-in; pointer events are delivered by calling the handlers.
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using DG.Tweening;
using SLua;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class UITests
{
    static LuaState L => TTLuaMain.Instance.luaState;
    static object G(string name) => L[name];

    // Runs code as t.lua of a lua.all bundle through TTLuaExecute, with (name, object) pairs set as Lua globals first.
    static void Run(string code, params object[] globals)
    {
        Env.Bundle("lua.all", null, true, Env.Script("t.lua", code));
        for (int i = 0; i < globals.Length; i += 2) L[(string)globals[i]] = globals[i + 1];
        new GameObject("lua").AddComponent<TTLuaExecute>().luaFilePath = "t";
        Env.Frames(1);
    }

    static RectTransform Rect(string name, Transform parent = null, float w = 100, float h = 100)
    {
        var t = new GameObject(name).AddComponent<RectTransform>();
        t.SetParent(parent, false);
        t.sizeDelta = new Vector2(w, h);
        return t;
    }

    // Delivers an event to every handler of type T on the object, as the event system does.
    static void Send<T>(GameObject go, Action<T> call) { foreach (T h in go.GetComponents<T>()) call(h); }

    static PointerEventData At(float x, float y) => new PointerEventData(null) { position = new Vector2(x, y) };

    static void Drag(ScrollRect s, float dx, float dy, int steps)
    {
        var e = new PointerEventData(null) { delta = new Vector2(dx, dy) };
        s.OnBeginDrag(e);
        for (int i = 0; i < steps; i++) s.OnDrag(e);
        s.OnEndDrag(e);
    }

    // Every Add* reaches its Lua function through TTEventListener, TTEventBeginDrag or TTEventDown; a second Add
    // replaces the first, the Stand ones keep the listener's; a C# delegate gets the event data.
    [Fact]
    public void LuaEventHandlersReachLua()
    {
        Env.Fresh();
        var go = new GameObject("btn");
        Run(@"log = ''
local function on(n) return function(d) log = log .. n .. (d and '+ ' or ' ') end end
LuaEvent.AddClick(go, on('old'))
for _, n in ipairs({'Click', 'DoubleClick', 'Press', 'LongPress', 'PointerDown', 'PointerUp', 'PointerEnter', 'PointerExit',
  'BeginDrag', 'Drag', 'EndDrag', 'Drop', 'BeginDragStand', 'DragStand', 'EndDragStand', 'DownStand', 'UpStand'}) do
  LuaEvent['Add' .. n](go, on(n))
end", "go", go);
        var e = new PointerEventData(null);
        Send<IPointerClickHandler>(go, h => h.OnPointerClick(e));
        Env.Frames(5);
        Send<IPointerClickHandler>(go, h => h.OnPointerClick(e));
        Send<IPointerDownHandler>(go, h => h.OnPointerDown(e));
        Env.Frames(30);
        Send<IPointerUpHandler>(go, h => h.OnPointerUp(e));
        Send<IPointerEnterHandler>(go, h => h.OnPointerEnter(e));
        Send<IPointerExitHandler>(go, h => h.OnPointerExit(e));
        Send<IBeginDragHandler>(go, h => h.OnBeginDrag(e));
        Send<IDragHandler>(go, h => h.OnDrag(e));
        Send<IEndDragHandler>(go, h => h.OnEndDrag(e));
        Send<IDropHandler>(go, h => h.OnDrop(e));
        Assert.Equal("Click+ Click+ DoubleClick Press+ PointerDown+ DownStand+ LongPress PointerUp+ UpStand+ PointerEnter+ PointerExit+ "
            + "BeginDrag+ BeginDragStand+ Drag+ DragStand+ EndDrag+ EndDragStand+ Drop+ ", G("log"));
        PointerEventData got = null;
        LuaEvent.AddDrop(go, d => got = d);
        Send<IDropHandler>(go, h => h.OnDrop(e));
        Assert.Same(e, got);
    }

    // Each Do* reaches its end value over frames and calls fn; the param pairs apply ease, delay, loops, relative and
    // auto-kill, an odd count logs; StopNormal with and without complete; StopAllTween stops an endless rotation.
    [Fact]
    public void LuaTweensReachEndValuesAndApplyParams()
    {
        Env.Fresh();
        RectTransform a = Rect("a"), b = Rect("b", Rect("p")), c = Rect("c"), d = Rect("d"), r = Rect("r"), s1 = Rect("s1"), s2 = Rect("s2");
        b.parent.position = new Vector3(100, 0, 0);
        b.localPosition = new Vector3(1, 0, 0);
        var img = a.gameObject.AddComponent<Image>();
        var grp = a.gameObject.AddComponent<CanvasGroup>();
        var txt = c.gameObject.AddComponent<Text>();
        var sl = c.gameObject.AddComponent<Slider>();
        Run(@"fins = ''
local function fin(n) return function() fins = fins .. n .. ' ' end end
LuaTween.DoScale(a, {2, 2, 2}, 0.2, 'SetEase,1', fin('scale'))
LuaTween.DoRotate(a, {0, 0, 90}, 0.2, 0, '', fin('rotate'))
LuaTween.DoMove(a, {10, 0, 0}, 0.2, 'SetDelay,0.2', fin('move'))
LuaTween.DoLocalMove(b, {5, 0, 0}, 0.2, 'SetRelative,1', fin('local'))
LuaTween.DoScale(b, {3, 3, 3}, 0.2, 'SetRelative', fin('odd'))
LuaTween.DoAnchorMove(c, {3, 4, 0}, 0.2, '', fin('anchor'))
LuaTween.DoFade(img, 0, 0.2, 'SetLoops,2&1', fin('fade'))
LuaTween.DoFill(img, 0.5, 0.2, 'SetAutoKill,false', fin('fill'))
LuaTween.DoFadeGroup(grp, 0.25, 0.2, '', fin('group'))
LuaTween.DoColor(txt, {r = 1, g = 0, b = 0, a = 1}, 0.2, '', fin('color'))
LuaTween.DoSlider(sl, 0.75, 0.2, '', fin('slider'))
LuaTween.DoOffsetMax(d, {60, 60}, 0.2, '', fin('max'))
LuaTween.DoOffsetMin(d, {-60, -60}, 0.2, '', fin('min'))
LuaTween.DoRotateAlways(r, {0, 0, 360}, 1)
LuaTween.DoScale(s1, {2, 2, 2}, 0.2, '', fin('stopped'))
LuaTween.DoScale(s2, {2, 2, 2}, 0.2, '', fin('never'))
function stop() LuaTween.StopNormal(s1, true); LuaTween.StopNormal(s2, false) end
function stopAll() LuaTween.StopAllTween(true) end",
            "a", a, "b", b, "c", c, "d", d, "r", r, "s1", s1, "s2", s2, "img", img, "grp", grp, "txt", txt, "sl", sl);
        Assert.True(Env.Logged("tween param is error:SetRelative"));
        Env.Frames(5);
        Assert.Equal(1.5f, a.localScale.x, 2);
        Assert.Equal(0f, a.position.x);
        L.getFunction("stop").call();
        Assert.Equal("stopped ", G("fins"));
        Env.Frames(20);
        Assert.Equal("anchor color fade fill group local max min move odd rotate scale slider stopped",
            string.Join(" ", ((string)G("fins")).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).OrderBy(x => x)));
        Assert.Equal(new Vector3(2, 2, 2), a.localScale);
        Assert.Equal(90f, a.eulerAngles.z, 3);
        Assert.Equal(new Vector3(10, 0, 0), a.position);
        Assert.Equal(new Vector3(6, 0, 0), b.localPosition);
        Assert.Equal(new Vector3(3, 3, 3), b.localScale);
        Assert.Equal(new Vector3(3, 4, 0), c.anchoredPosition3D);
        Assert.Equal(new object[] { 1f, 0.5f, 0.25f, new Color(1, 0, 0), 0.75f, new Vector3(2, 2, 2) },
            new object[] { img.color.a, img.fillAmount, grp.alpha, txt.color, sl.value, s1.localScale });
        Assert.True(d.offsetMax == new Vector2(60, 60) && d.offsetMin == new Vector2(-60, -60));
        Assert.Equal(1.75f, s2.localScale.x, 3);
        Assert.Equal(1, img.DOKill());
        float z = r.eulerAngles.z;
        Env.Frames(1);
        Assert.NotEqual(z, r.eulerAngles.z);
        L.getFunction("stopAll").call();
        z = r.eulerAngles.z;
        Env.Frames(3);
        Assert.Equal(z, r.eulerAngles.z);
    }

    // A view with a TTGridLayout content of 7 data rows in 6 items (GridInit/AddItem/Start from Lua), dragged 400 forward
    // in steps, then 500 back; returns the data indices the Lua callback was given.
    static string ScrollGrid(bool vertical, out TTGridLayout grid, out RectTransform[] items)
    {
        Env.Fresh();
        var view = Rect("view", null, vertical ? 100 : 200, vertical ? 200 : 100);
        var scroll = view.gameObject.AddComponent<ScrollRect>();
        grid = Rect("content", view).gameObject.AddComponent<TTGridLayout>();
        scroll.content = (RectTransform)grid.transform;
        grid.cellSize = vertical ? new Vector2(100, 50) : new Vector2(50, 100);
        grid.spacing = vertical ? new Vector2(0, 10) : new Vector2(10, 0);
        grid.isVertical = vertical;
        var g = grid.transform;
        items = Enumerable.Range(0, 6).Select(i => Rect("item" + i, g)).ToArray();
        Run(@"shown = ''
LuaBind.GridInit(grid, 7)
for i = 0, 5 do LuaBind.GridAddItem(grid, _G['item' .. i], i, function(n) shown = shown .. n .. ' ' end) end
LuaBind.GridStart(grid, true)", items.SelectMany(i => new object[] { i.name, i }).Concat(new object[] { "grid", grid }).ToArray());
        float step = vertical ? 20 : -20;
        Drag(scroll, vertical ? 0 : step, vertical ? step : 0, 20);
        string forward = (string)G("shown");
        Drag(scroll, vertical ? 0 : -step, vertical ? -step : 0, 25);
        return forward + "/ " + G("shown");
    }

    // Scrolling down recycles the first item to the next data index, scrolling back to the previous one, neither past
    // the data's ends; GridChangeData, GridRefreshAll, GridResetFromFirst and GridResetFromLast.
    [Fact]
    public void GridRecyclesItemsWhileScrolling()
    {
        string shown = ScrollGrid(true, out TTGridLayout grid, out RectTransform[] items);
        Assert.Equal("0 1 2 3 4 5 6 / 0 1 2 3 4 5 6 0 ", shown);
        Assert.Equal(0f, items[0].localPosition.y);
        var content = (RectTransform)grid.transform;
        grid.GridChangeData(-3);
        grid.GridRefreshAll();
        Assert.Equal(new[] { 0, 1, 2, 3 }, items.Where(i => i.gameObject.activeSelf).Select(i => i.GetComponent<TTGridItem>().dataIndex).OrderBy(n => n));
        grid.GridChangeData(7);
        Assert.Equal(660f, content.sizeDelta.y);
        grid.GridRefreshAll();
        grid.GridResetFromFirst(3);
        Assert.EndsWith("0 1 2 3 4 5 0 1 2 ", (string)G("shown"));
        Assert.Equal(new[] { true, true, true, false, false, false }, items.Select(i => i.gameObject.activeSelf));
        Assert.Equal(180f, content.sizeDelta.y);
        grid.GridResetFromLast(10);
        Env.Frames(1);
        Assert.EndsWith("0 1 2 9 8 7 6 5 4 ", (string)G("shown"));
        Assert.True(items.All(i => i.gameObject.activeSelf));
        Assert.Equal(-540f, items[5].localPosition.y);
        Assert.Equal(0f, grid.GetComponentInParent<ScrollRect>().normalizedPosition.y, 3);
    }

    // The horizontal layout recycles the same way along x.
    [Fact]
    public void GridRecyclesHorizontally()
    {
        Assert.Equal("0 1 2 3 4 5 6 / 0 1 2 3 4 5 6 0 ", ScrollGrid(false, out TTGridLayout grid, out RectTransform[] items));
        Assert.Equal(0f, items[0].localPosition.x);
    }

    // With spaced pages, a drag past offset eases one page on or back and turns its toggle on; a short drag snaps back;
    // SetSelect; Reset.
    [Fact]
    public void ScrollCenterPagesAndTurnsToggleOn()
    {
        Env.Fresh();
        var sc = Rect("pages", null, 400, 300).gameObject.AddComponent<TTScrollCenter>();
        sc.vertical = false;
        var content = Rect("content", sc.transform, 1240, 300);
        var layout = content.gameObject.AddComponent<GridLayoutGroup>();
        layout.cellSize = new Vector2(400, 300);
        layout.spacing = new Vector2(20, 0);
        sc.content = content;
        var toggles = Enumerable.Range(0, 3).Select(i => new GameObject("t" + i).AddComponent<Toggle>()).ToArray();
        sc.SetToggle(3, 0, null);
        for (int i = 0; i < 3; i++) sc.SetToggle(0, i, toggles[i].gameObject);
        int page = -1;
        sc.delegateIndex = i => page = i;
        Env.Frames(2);
        Assert.True(toggles[0].isOn);
        Drag(sc, -100, 0, 1);
        Env.Frames(80);
        Assert.Equal(new object[] { -420f, 1, false, true, false }, new object[] { content.anchoredPosition.x, page, toggles[0].isOn, toggles[1].isOn, toggles[2].isOn });
        Drag(sc, -40, 0, 1);
        Env.Frames(80);
        Assert.Equal(-420f, content.anchoredPosition.x);
        Drag(sc, 100, 0, 1);
        Env.Frames(80);
        Assert.Equal(new object[] { 0f, true }, new object[] { content.anchoredPosition.x, toggles[0].isOn });
        sc.SetSelect(2);
        Env.Frames(80);
        Assert.Equal(-840f, content.anchoredPosition.x);
        sc.Reset();
        Env.Frames(5);
        Assert.Equal(0f, content.anchoredPosition.x);
    }

    // A wrong toggle index, a toggle object without Toggle and a content without grid are logged.
    [Fact]
    public void ScrollCenterLogsBadSetup()
    {
        Env.Fresh();
        var sc = Rect("pages").gameObject.AddComponent<TTScrollCenter>();
        sc.content = Rect("content", sc.transform);
        sc.SetToggle(0, 0, sc.gameObject);
        Assert.True(Env.Logged("toggle length is wrong"));
        sc.SetToggle(1, 0, null);
        sc.SetToggle(0, 0, sc.gameObject);
        Assert.True(Env.Logged("cant find toggle on gameobject"));
        Env.Frames(1);
        Assert.True(Env.Logged("this is no grid on content"));
    }

    // Link tags are stripped, a press and release on a link's box call Lua with its name, a TTUtil sentence is
    // found, and the mouse leaving a link calls onPointerExitWord.
    [Fact]
    public void TextLinkCallsLuaForLinksAndSentences()
    {
        Env.Fresh();
        new GameObject("cam") { tag = "UICamera" }.AddComponent<Camera>();
        var link = new GameObject("text").AddComponent<TextLink>();
        link.rectTransform.sizeDelta = new Vector2(400, 40);
        Run(@"ev = ''
link.onPointerDown = function(n) ev = ev .. 'down:' .. n .. ' ' end
link.onPointerUp = function(n) ev = ev .. 'up:' .. n .. ' ' end
link.onPointerExitWord = function() ev = ev .. 'exit' end
link.text = 'go <a href=door>open</a> now'
TTUtil.SetSentence('now')
link:TextSentenceAdd()
TTUtil.SetSentenceText(link.text)
link:GetSentenceText(TTUtil.currentSentenceText)", "link", link);
        Assert.Equal("go open now", link.text);
        // Characters are 14 wide from x -200: "open" spans -158..-102, "now" -88..-46, y 6..20.
        link.OnPointerDown(At(-130, 13));
        link.OnPointerUp(At(-130, 13));
        link.OnPointerDown(At(-166, 13));
        link.OnPointerDown(At(-190, 13));
        link.OnPointerDown(At(-60, 13));
        Assert.True(Env.Logged("click the sentence:now"));
        Input.mousePosition = new Vector3(-130, 13);
        Env.Frames(1);
        Input.mousePosition = new Vector3(0, -100);
        Input.ReleaseMouseButton(0);
        Env.Frames(1);
        link.OnBeginDrag(At(0, 0));
        link.OnDrag(At(0, 0));
        link.OnEndDrag(At(0, 0));
        Assert.Equal("down:door up:door exit", G("ev"));
    }

    // ChangeSorting.SetOrder, TTRaycastInput selects on a left press only, TTUpdatePos follows its target,
    // Loom runs actions on the main thread now, after a delay and back from RunAsync's worker, Test opens its URL.
    [Fact]
    public void SortingRaycastFollowLoomAndTestWork()
    {
        Env.Fresh();
        var sorting = new GameObject("s").AddComponent<ChangeSorting>();
        sorting.render = new[] { new GameObject("r1").AddComponent<Renderer>(), new GameObject("r2").AddComponent<Renderer>() };
        sorting.SetOrder(5);
        Assert.All(sorting.render, r => Assert.Equal(5, r.sortingOrder));

        var es = new GameObject("es").AddComponent<EventSystem>();
        var ray = new GameObject("ray").AddComponent<TTRaycastInput>();
        ray.OnPointerDown(new PointerEventData(es) { button = PointerEventData.InputButton.Right });
        Assert.Null(es.currentSelectedGameObject);
        ray.OnPointerDown(new PointerEventData(es));
        Assert.Same(ray.gameObject, es.currentSelectedGameObject);

        var target = new GameObject("target").transform;
        target.position = new Vector3(10, 20, 5);
        var cam = new GameObject("cam").AddComponent<Camera>();
        var follow = Rect("label").gameObject.AddComponent<TTUpdatePos>();
        follow.SetTarget(cam, cam, target, new Vector3(0, 30, 0));
        Assert.Equal(new Vector3(10, 50, 0), follow.transform.position);
        target.position = new Vector3(-4, 0, 0);
        Env.Frames(1);
        Assert.Equal(new Vector3(-4, 30, 0), follow.transform.position);

        int main = Thread.CurrentThread.ManagedThreadId, worker = main;
        string log = "";
        Loom.In(() => log += "now ");
        Loom.In(() => log += "later ", 0.5f);
        Env.Frames(20);
        Assert.Equal("now ", log);
        Env.Frames(10);
        Assert.Equal("now later ", log);
        Loom.RunAsync(() => { worker = Thread.CurrentThread.ManagedThreadId; Loom.In(() => log += Thread.CurrentThread.ManagedThreadId == main); });
        Assert.True(Env.Until(() => log.EndsWith("True")));
        Assert.NotEqual(main, worker);
        // A worker queues a delayed action; an action that throws runs once and the next one still runs.
        Loom.RunAsync(() => Loom.In(() => log += " delayed", 0.1f));
        Assert.True(Env.Until(() => log.EndsWith(" delayed"), 3));
        Loom.In(() => { throw new InvalidOperationException("boom"); });
        Loom.In(() => log += " after");
        Env.Frames(3);
        Assert.EndsWith(" delayed after", log);
        Assert.Single(Env.Logs, l => l.Contains("boom"));

        var test = new GameObject("test").AddComponent<Test>();
        test.button = new GameObject("b").AddComponent<Image>().gameObject.AddComponent<Button>();
        Env.Frames(2);
        Assert.True(Env.Logged("Application.OpenURL https://books.example/bookplay"));
    }

    // On Android Escape shows the toast, a second press within quitTime exits, a press after it toasts again, and
    // without quitNeedTwo one press exits; from Lua the CallStatic* helpers reach the helper class, the Call* helpers the
    // current activity without a scene and the scene's class with one;
    // OnRespUnity3dHelper reaches Lua's BrocastToLua.
    [Fact]
    public void NativeApiBackKeyCallsAndResponses()
    {
        Env.Fresh();
        var api = new GameObject("Native").AddComponent<TTNativeAPI>();
        api.quitTime = 0.2f;
        Run(@"function BrocastToLua(e, msg) got = e .. ':' .. msg end
TTNativeAPI.Call('', 'Open', 1)
TTNativeAPI.CallStatic('Pay', 'Buy', 'x', 2)
r = tostring(TTNativeAPI.CallString('', 'S')) .. TTNativeAPI.CallInt('', 'I') .. tostring(TTNativeAPI.CallBool('Pay', 'B'))
  .. tostring(TTNativeAPI.CallStaticString('', 'SS')) .. TTNativeAPI.CallStaticInt('Pay', 'SI') .. tostring(TTNativeAPI.CallStaticBool('', 'SB'))");
        Assert.Equal("nil0falsenil0false", G("r"));
        const string h = "[Android] com.draretec.unityhelper.";
        foreach (string call in new[] { "Pay.Buy(x, 2)", "Pay.B()", "Unity3dHelper.SS()", "Pay.SI()", "Unity3dHelper.SB()" })
            Assert.True(Env.Logged(h + call), call);
        foreach (string call in new[] { "Open(1)", "S()", "I()" })
            Assert.True(Env.Logged("[Android] com.unity3d.player.UnityPlayer.currentActivity." + call), call);

        Application.platform = RuntimePlatform.Android;
        Func<string, int> count = s => Env.Logs.Count(l => l.Contains(h + "Unity3dHelper." + s));
        while (Time.realtimeSinceStartup <= 0.2f) Thread.Sleep(10);
        Input.PressKey(KeyCode.Escape);
        Env.Frames(1);
        Assert.Equal(new[] { 1, 0 }, new[] { count("SendToast(再按一次返回键退出, 500)"), count("SystemExit") });
        Input.PressKey(KeyCode.Escape);
        Env.Frames(1);
        Assert.Equal(new[] { 1, 1 }, new[] { count("SendToast"), count("SystemExit") });
        Thread.Sleep(250);
        Input.PressKey(KeyCode.Escape);
        Env.Frames(1);
        Assert.Equal(new[] { 2, 1 }, new[] { count("SendToast"), count("SystemExit") });
        api.quitNeedTwo = false;
        Input.PressKey(KeyCode.Escape);
        Env.Frames(1);
        Assert.Equal(2, count("SystemExit"));

        // The device's answer arrives as a message to the object's method by name.
        typeof(TTNativeAPI).GetMethod("OnRespUnity3dHelper", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(api, new object[] { "paid" });
        Assert.Equal("OnRespUnity3dHelper:paid", G("got"));
    }
}
