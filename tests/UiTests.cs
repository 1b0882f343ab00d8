/*
 * Exercises the UI layer: the loading view's label, bar and version text, the dialog queue, panel
 * reuse and deferred destruction of scene panels, and the delegates through which UI, gesture and
 * Lua bridge events reach script code. Widget finds components by hierarchy path under a view, and
 * Out reads the harness log, where label text is also echoed. Each test begins with
 * GameHarness.Reset or Start, and static delegates are assigned inside the test before the events
 * they catch are raised.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class UiTests
{
    const string TipsPath = "UI/Reservation/Prefab/LocalTipsPanel";

    /// <summary>
    /// Read fresh on each use, so it holds everything logged so far.
    /// </summary>
    static string Out => GameHarness.Output.ToString();

    static T Widget<T>(GameObject view, string path) where T : Component
    {
        // Transform.Find gives null for a wrong path, so a mistyped path fails here with a null
        // reference.
        return view.transform.Find(path).GetComponent<T>();
    }

    [Fact]
    public void LoadingViewShowsStateProgressAndVersion()
    {
        GameHarness.Start(GameHarness.UpdateServer());
        GameHarness.Frames(1);
        GameObject view = GameObject.Find("Loading");
        UILabel label = Widget<UILabel>(view, "ContentPanel/Label");
        UISlider bar = Widget<UISlider>(view, "ContentPanel/Progress");
        Assert.Contains("[UILabel UIRoot(Clone)/UICamera/Loading/ContentPanel/Label] Starting...", Out);
        // In debug mode the version text carries DevelopmentMode, wrapped in NGUI colour markup.
        Assert.Equal("[FF1C51FF]V1.0.0_DevelopmentMode[-]", Widget<UILabel>(view, "ContentPanel/Version").text);

        // A negative progress hides the bar and shows only the caption.
        PokerClient.UpdateProgress("Checking", -1);
        Assert.Equal("Checking", label.text);
        Assert.False(bar.gameObject.activeSelf);
        // With download info the label shows the size with the speed in full-width parentheses
        // instead of the caption.
        PokerClient.UpdateProgress("Downloading", 0.25f, true, "1MB", "9KB/s");
        Assert.True(bar.gameObject.activeSelf);
        Assert.Equal(0.25f, bar.value);
        Assert.Contains("ContentPanel/Label] 1MB（9KB/s）", Out);
        // With an empty speed the label shows just the size text.
        PokerClient.UpdateProgress(0.5f, true, "2MB/4MB", string.Empty);
        Assert.Equal("2MB/4MB", label.text);

        // The flag is read when a view is built, so a fresh instance shows the release version;
        // the finally block restores it for later tests.
        AppConst.DebugMode = false;
        try
        {
            GameObject release = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(PokerConst.LoadingViewPath));
            Assert.Equal("[7186ACFF]V1.0.0_release_0[-]", Widget<UILabel>(release, "ContentPanel/Version").text);
        }
        finally
        {
            AppConst.DebugMode = true;
        }
    }

    [Fact]
    public void DialogsShowOneAtATimeAndRunTheTypedButton()
    {
        GameHarness.Reset();
        List<string> ran = new List<string>();
        // Two pushes give one panel: the second dialog waits until the first is closed.
        TipsManager.Instance.Push("a", "Leave?", () => ran.Add("confirm a"), () => ran.Add("cancel a"));
        // A null confirm action with the caption "OK" gives a single-button dialog, and the final
        // check shows its lone button runs the cancel action.
        TipsManager.Instance.Push("b", "Lost", null, () => ran.Add("cancel b"), "OK");
        Assert.Equal(1, IMO.guiCamera.transform.childCount);
        GameObject shown = GameObject.Find("LocalTipsPanel(Clone)");
        Assert.Equal("Leave?", Widget<UILabel>(shown, "TipsLabel").text);
        Assert.Equal("Confirm", Widget<UILabel>(shown, "Confirm/Label").text);

        // The closed panel is replaced by the queued one on the next frame.
        GameHarness.Click("Cancel");
        GameHarness.Frames(1);
        Assert.Equal(new[] { "cancel a" }, ran);
        Assert.Equal(1, IMO.guiCamera.transform.childCount);
        shown = GameObject.Find("LocalTipsPanel(Clone)");
        Assert.Equal("Lost", Widget<UILabel>(shown, "TipsLabel").text);
        Assert.Equal("OK", Widget<UILabel>(shown, "Confirm/Label").text);
        Assert.Null(GameObject.Find("Cancel"));
        // With one button, Confirm moves to the middle slot.
        Assert.Equal(shown.transform.Find("MidPos").localPosition, shown.transform.Find("Confirm").localPosition);

        GameHarness.Click("Confirm");
        GameHarness.Frames(1);
        Assert.Equal(new[] { "cancel a", "cancel b" }, ran);
        // Once the last dialog closes, the camera has no children left.
        Assert.Equal(0, IMO.guiCamera.transform.childCount);
    }

    [Fact]
    public void PanelsAreReusedAndScenePanelsWaitForTheNext()
    {
        GameHarness.Reset();
        PanelManager panels = IMO.PanelManager;
        GameObject root = IMO.UIRoot;
        // UIRoot is built once and cached; the GUI camera is its UICamera child.
        Assert.Same(root, IMO.UIRoot);
        Assert.Same(root.transform.Find("UICamera").gameObject, IMO.guiCamera);
        Assert.Equal(1f, IMO.pixelSize);

        // Creating with the same path returns the existing object and activates it again.
        GameObject loading = panels.CreatePanel(PokerConst.LoadingViewPath, "Loading", true);
        Assert.Same(IMO.guiCamera.transform, loading.transform.parent);
        loading.SetActive(false);
        Assert.Same(loading, panels.CreatePanel(PokerConst.LoadingViewPath, "Loading", true));
        Assert.True(loading.activeSelf);

        // Loading, destroyed as a scene panel, survives the next frame and is removed only after
        // another scene panel is created.
        panels.OnDestroy(PokerConst.LoadingViewPath);
        GameHarness.Frames(1);
        Assert.True(loading);
        GameObject tips = panels.CreatePanel(TipsPath, "Tips", true);
        GameHarness.Frames(1);
        Assert.False(loading);

        // The old one is gone, so this request builds a new instance.
        GameObject again = panels.CreatePanel(PokerConst.LoadingViewPath, "Loading", true);
        Assert.NotSame(loading, again);
        panels.OnDestroy(TipsPath);
        GameHarness.Frames(1);
        Assert.False(tips);
        // Tips, destroyed after a later panel exists, goes on the next frame, whether or not it
        // was created as a scene panel.
        GameObject dialog = panels.CreatePanel(TipsPath, "Tips", false);
        panels.OnDestroy(TipsPath);
        GameHarness.Frames(1);
        Assert.False(dialog);
        Assert.True(again);

        // A deferred scene panel that is opened again leaves the wait list.
        panels.OnDestroy(PokerConst.LoadingViewPath);
        Assert.Same(again, panels.CreatePanel(PokerConst.LoadingViewPath, "Loading", true));
        // Creating another scene panel no longer removes the reopened Loading.
        panels.CreatePanel(TipsPath, "Tips", true);
        GameHarness.Frames(1);
        Assert.True(again);

        // OnRelease drops the cached manager and root, so the next access builds new ones.
        IMO.OnRelease();
        Assert.NotSame(panels, IMO.PanelManager);
        Assert.NotSame(root, IMO.UIRoot);
    }

    [Fact]
    public void UiEventsReachTheScriptDelegates()
    {
        GameHarness.Start(GameHarness.UpdateServer());
        List<object[]> got = new List<object[]>();
        // The event id is the object's name, an underscore and its instance id.
        UIEventHandle.ClickHandle = (id, go) => got.Add(new object[] { id, go });
        UIEventHandle.multiArgsHandle = (id, args) => got.Add(new object[] { id, args });
        GameObject button = new GameObject("Bet");
        GameObject other = new GameObject("Chip");
        UIPanel panel = other.AddComponent<UIPanel>();
        UIEventHandle handle = button.AddComponent<UIEventHandle>();
        string evt = "Bet_" + handle.GetInstanceID();

        // The no-argument and GameObject callbacks pass the object itself, the spring callback
        // passes only the direction, and the others pass an object[] of their arguments.
        handle.HandleNonCallBack();
        handle.HandleGoCallBack(other);
        handle.HandleBoolCallBack(button, true);
        handle.HandleFloatCallBack(button, 0.5f);
        handle.HandleVectorCallBack(button, new Vector2(1, 2));
        handle.HandleObjectCallBack(button, other);
        handle.HandleKeyCodeCallBack(button, KeyCode.Escape);
        handle.HandlePanelCallBack(panel);
        handle.HandleSpringDirectionCallBack(UIScrollView.SpringDirection.Top);
        Assert.All(got, e => Assert.Equal(evt, e[0]));
        Assert.Same(button, got[0][1]);
        Assert.Same(other, got[1][1]);
        Assert.Equal(new object[] { button, true }, (object[])got[2][1]);
        Assert.Equal(new object[] { button, 0.5f }, (object[])got[3][1]);
        Assert.Equal(new object[] { button, new Vector2(1, 2) }, (object[])got[4][1]);
        Assert.Equal(new object[] { button, other }, (object[])got[5][1]);
        Assert.Equal(new object[] { button, KeyCode.Escape }, (object[])got[6][1]);
        Assert.Equal(new object[] { button, panel }, (object[])got[7][1]);
        Assert.Equal(new object[] { UIScrollView.SpringDirection.Top }, (object[])got[8][1]);
        // Destroy takes effect at the end of the frame, and the frame below shows Args cleared
        // after it.
        handle.Args = new Dictionary<string, object> { { "seat", 3 } };
        UnityEngine.Object.Destroy(button);

        got.Clear();
        // Cleared first, so once Instance is taken, any hooks set on them can only come from
        // GuestureCheck.
        UICamera.onPress = null;
        UICamera.onDragStart = UICamera.onDragEnd = null;
        GuestureCheck.CallBackNotify = (name, args) => got.Add(new object[] { name, args });
        GuestureCheck gesture = GuestureCheck.Instance;
        GameHarness.Frames(1);
        Assert.Null(handle.Args);
        UICamera.onPress(other, true);
        UICamera.onDragStart(other);
        UICamera.onDragEnd(other);
        // Press passes the state first and then the object.
        Assert.Equal(new object[] { "GuestureEvent.OnPress", new object[] { true, other } }, got[0]);
        Assert.Equal(new object[] { "GuestureEvent.OnDragStart", new object[] { other } }, got[1]);
        Assert.Equal(new object[] { "GuestureEvent.OnDragEnd", new object[] { other } }, got[2]);
        // Destroying the gesture object unhooks onPress.
        UnityEngine.Object.Destroy(gesture.gameObject);
        GameHarness.Frames(1);
        Assert.Null(UICamera.onPress);

        List<string> lua = new List<string>();
        LuaGameObjectBridge.gameobjectNotify = (id, evtName) => lua.Add(id + " " + evtName);
        // A bridge with no id set sends nothing.
        new GameObject("NoId").AddComponent<LuaGameObjectBridge>();
        GameObject view = new GameObject("LuaView");
        // The object is inactive while the id is set, so Start runs only after activation and
        // reports id 7.
        view.SetActive(false);
        view.AddComponent<LuaGameObjectBridge>().LuaObjectID = 7;
        view.SetActive(true);
        UnityEngine.Object.Destroy(view);
        GameHarness.Frames(1);
        Assert.Equal(new[] { "7 Start", "7 Destroy" }, lua);
    }
}
