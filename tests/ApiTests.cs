/*
 * Calls the game's managers and components directly and checks what they return or leave in the
 * scene. Frames advance only through Run and Host.Frame from the Play base class, so the number of
 * frames run between calls decides what each check sees. The save tests share one static file
 * path: Save must write it before Load reads it, and each Save replaces what the previous one
 * wrote. Recorder is an observer that logs every notification it receives and can run extra code
 * while a send is still in progress.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The public calls, run from a few lines of code inside the player's scenes.</summary>
public class ApiTests : Play
{
    [Serializable] public class Foreign { public int Value; }

    class Recorder : BaseViewAction
    {
        /// <summary>
        /// Holds every delivery in arrival order, so a test can check both how many arrived and
        /// their payloads and callbacks by index.
        /// </summary>
        public readonly List<NotificationData> Got = new List<NotificationData>();
        /// <summary>
        /// Runs after the data is recorded, so the handler can act in the middle of a send, for
        /// example by removing itself.
        /// </summary>
        public Action OnHandle;
        public override List<UIEvent> RegisterNotifications() => new List<UIEvent>();
        public override void HandleNotification(NotificationData data) { Got.Add(data); OnHandle?.Invoke(); }
    }

    [Fact]
    public void UIManagerCreatesFromLoadCacheOrPoolAndRemoves()
    {
        var ui = UIManager.Get();
        // Before any frames have run, the test expects no view. After 70 frames the same request
        // returns one.
        Assert.Null(ui.CreateView<PrivacyView>(UI_Type_Enum.E_Privacy));
        Run("frames 70");
        Assert.Null(ui.CreateView<PrivacyView>(UI_Type_Enum.E_Invalid));
        var loaded = ui.CreateView<PrivacyView>(UI_Type_Enum.E_Privacy);
        var copy = ui.CreateView<PrivacyView>(UI_Type_Enum.E_Privacy);
        // Two creates with nothing pooled give two instances. The second is named after the
        // privacy panel prefab and is parented under the canvas root.
        Assert.NotSame(loaded, copy);
        Assert.Equal("prefab_ui_privacypanel", copy.name);
        Assert.Same(Host.CanvasRoot, copy.transform.parent);
        // A removed view is hidden and moved under Pool_UI. The next create of that type returns
        // this pooled object and shows it again.
        ui.RemoveView(loaded);
        Assert.False(loaded.isShowing);
        Assert.Equal("Pool_UI", loaded.transform.parent.name);
        Assert.Same(loaded, ui.CreateView<PrivacyView>(UI_Type_Enum.E_Privacy));
        Assert.True(loaded.isShowing);
        // A pre-created view waits in the pool until a CreateView of the same type moves it under
        // the canvas root.
        var pre = ui.PreCreateView(UI_Type_Enum.E_Victory);
        Assert.Equal("Pool_UI", pre.transform.parent.name);
        ui.CreateView(UI_Type_Enum.E_Victory);
        Assert.Same(Host.CanvasRoot, pre.transform.parent);
        // Clear, followed by one frame, destroys the earlier view, so Unity's null check on it is
        // true. The next create then builds a fresh instance.
        ui.RemoveView(loaded, false);
        ui.Clear();
        Host.Frame();
        Assert.True(loaded == null);
        Assert.NotSame(copy, ui.CreateView<PrivacyView>(UI_Type_Enum.E_Privacy));
    }

    [Fact]
    public void UINotifyDeliversOnceToEachObserverUntilItIsRemoved()
    {
        var notify = UINotify.Get();
        var leaver = new Recorder();
        // Removing itself during its own delivery must not stop the other observer from receiving
        // the same send.
        leaver.OnHandle = () => notify.RemoveObserver(UIEvent.UpdateCoin, leaver);
        notify.RegisterObserver(UIEvent.UpdateCoin, leaver);
        var recorder = new Recorder();
        notify.RegisterObserver(UIEvent.UpdateCoin, recorder);
        // Registering the same observer twice must still give it a single delivery per send.
        notify.RegisterObserver(UIEvent.UpdateCoin, recorder);
        notify.SendNotification(UIEvent.UpdateCoin, 5);
        Assert.Single(leaver.Got);
        Assert.Equal(5, Assert.Single(recorder.Got).Data[0]);
        object reply = null;
        // The callback passed here reaches the observer in NotificationData.CallBack. Calling it
        // with "done" hands "done" back to the sender.
        notify.SendNotification(UIEvent.UpdateCoin, new object[0], o => reply = o);
        recorder.Got[1].CallBack("done");
        Assert.Equal("done", reply);
        notify.RemoveObserver(UIEvent.UpdateCoin, recorder);
        notify.SendNotification(UIEvent.UpdateCoin);
        Assert.Equal(2, recorder.Got.Count);
        // Once both observers are gone, the event's entry is dropped from the dictionary instead
        // of being left as an empty list.
        Assert.False(notify.m_observersDic.ContainsKey(UIEvent.UpdateCoin));
    }

    /// <summary>
    /// A Guid directory name gives each test process its own file, so parallel runs do not
    /// overwrite each other's saves.
    /// </summary>
    static readonly string file = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString());
    static void Save(ISaveLoadManagerMethod method, object value)
    {
        // File.Create truncates an existing file, so each Save starts from an empty stream.
        using var stream = File.Create(file);
        method.Save(value, stream);
    }
    static object Load(ISaveLoadManagerMethod method)
    {
        using var stream = File.OpenRead(file);
        // Every load asks for SoundSettings, whatever type was saved. This mismatch is what the
        // foreign-type check relies on.
        return method.Load(typeof(SoundSettings), stream);
    }

    [Fact]
    public void SaveMethodsRoundTripAndRefuseForeignTypesAndWrongKeys()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        foreach (var method in new ISaveLoadManagerMethod[] { new SaveLoadManagerMethodBinary(), new SaveLoadManagerMethodBinaryEncrypted(),
            new SaveLoadManagerMethodJson(), new SaveLoadManagerMethodJsonEncrypted() })
        {
            Save(method, new SoundSettings { SfxOn = false });
            var back = (SoundSettings)Load(method);
            Assert.False(back.SfxOn);
            // MusicOn is never set before saving, so it must come back with its default value of
            // true. SfxOn must keep the false it was saved with.
            Assert.True(back.MusicOn);
        }
        Save(new SaveLoadManagerMethodBinary(), new Foreign());
        // A Foreign object written by the binary method must not load as SoundSettings. The test
        // expects a SerializationException.
        Assert.Throws<SerializationException>(() => Load(new SaveLoadManagerMethodBinary()));
        var encrypted = new SaveLoadManagerMethodBinaryEncrypted();
        Save(encrypted, new SoundSettings());
        encrypted.Key = "another key";
        // With a different key, the encrypted method gives null instead of throwing.
        Assert.Null(Load(encrypted));
    }

    [Fact]
    public void ResourceCachesLoadOnceAndClearReleasesTheirLoaders()
    {
        var resources = ResourceLoadManager.Get();
        var mesh = resources.GetMesh("blank");
        // A repeated name returns the cached object. The mesh copy is kept inactive under
        // Pool_Resource.
        Assert.Same(mesh, resources.GetMesh("blank"));
        Assert.False(mesh.activeSelf);
        Assert.Equal("Pool_Resource", mesh.transform.parent.name);
        Assert.Same(resources.GetTexture("blank_texture"), resources.GetTexture("blank_texture"));
        Assert.Same(resources.GetAudioClip("Sound/sfx_3"), resources.GetAudioClip("Sound/sfx_3"));
        Assert.Null(resources.GetShader("No/Such"));
        Assert.Same(resources.GetShader("Mobile/Diffuse"), resources.GetShader("Mobile/Diffuse"));
        // The test expects GetMaterial's result to carry a Value of false for any name.
        Assert.False(resources.GetMaterial("any").Value);
        resources.Clear();
        Host.Frame();
        // After Clear and one frame, the cached mesh object is destroyed and the texture and audio
        // maps are empty.
        Assert.True(mesh == null);
        Assert.Empty(resources.TextureCacheMap);
        Assert.Empty(resources.AudioLoaderIdCacheMap);
    }

    [Fact]
    public void TheBuildingAtlasGivesItsSpritesByName()
    {
        Assert.Equal("building_1", UIAtlasManager.Get().GetSprite(UIAtlasType.UIAtlas_Building, "building_1").name);
        Assert.Null(UIAtlasManager.Get().GetSprite(UIAtlasType.UIAtlas_Building, "tower"));
    }

    [Fact]
    public void LoadingManagerLoadsAtOnceOrWaitsForLoadComplete()
    {
        var loading = LoadingManager.Get();
        // LoadNextScene switches scenes after a single frame.
        loading.LoadNextScene("main");
        Host.Frame();
        Assert.Equal("main", SceneManager.GetActiveScene().name);
        loading.nextSceneName = "splash";
        // The sync path holds the next scene back for as long as LoadComplete has not been called.
        // Three frames later the scene is still "main".
        loading.LoadNextSceneSync();
        Host.Frame(3);
        Assert.Equal("main", SceneManager.GetActiveScene().name);
        loading.LoadComplete();
        Host.Frame();
        Assert.Equal("splash", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void CalcLaysTheFirstCountChildrenOnTheCircleAndHidesTheRest()
    {
        var circle = new GameObject("circle").AddComponent<CalcTangentPointByCircleAngle>();
        for (int i = 0; i < 5; i++) new GameObject("p" + i).transform.SetParent(circle.transform);
        circle.radius = 10;
        circle.count = 4;
        circle.Calc();
        for (int i = 0; i < 4; i++)
        {
            Assert.True(circle.transform.GetChild(i).gameObject.activeSelf);
            // With radius 10 and count 4, the first four children lie 10 units from the centre and
            // 90 degrees apart. Neighbours are therefore sqrt(10² + 10²) = sqrt(200) ≈ 14.142
            // apart. The fifth child, beyond count, is hidden.
            Assert.Equal(10, circle.transform.GetChild(i).localPosition.magnitude, 3);
        }
        Assert.Equal(Math.Sqrt(200), Vector3.Distance(circle.transform.GetChild(0).localPosition, circle.transform.GetChild(1).localPosition), 3);
        Assert.False(circle.transform.GetChild(4).gameObject.activeSelf);
        // CheckAngle moves angles into a signed range: 350 - 360 = -10 and -190 + 360 = 170.
        Assert.Equal(-10, MyTools.CheckAngle(350));
        Assert.Equal(170, MyTools.CheckAngle(-190));
    }

    [Fact]
    public void NovaButtonRaisesDownPressedEveryHeldFrameAndUp()
    {
        var go = new GameObject("button");
        var image = go.AddComponent<Image>();
        var button = go.AddComponent<NovaButton>();
        int down = 0, pressed = 0, up = 0;
        button.onPointDown = () => down++;
        button.onPointPressed = () => pressed++;
        button.onPointUp = () => up++;
        button.OnPointerDown(null);
        Host.Frame(3);
        // One pointer-down followed by three frames gives one down callback and two pressed
        // callbacks.
        Assert.Equal((1, 2), (down, pressed));
        Assert.Equal(button.colors.pressedColor, image.color);
        button.OnPointerUp(null);
        Host.Frame();
        // A second pointer-up without a new down must not raise onPointUp again.
        button.OnPointerUp(null);
        Assert.Equal(1, up);
        Assert.Equal(NovaButton.ButtonStates.Off, button.CurrentState);
        Assert.Equal(button.colors.normalColor, image.color);
    }

    [Fact]
    public void AutoDestroyEndsItsObjectAfterDelayAndKeptObjectsSurviveALoad()
    {
        UnityEngine.Object.Destroy(GameObject.Find("Splash"));
        var fx = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefab/Fx/fx_explosion"));
        var kept = new GameObject("kept");
        kept.AddComponent<DonotDestroyObject>();
        var plain = new GameObject("plain");
        // The effect must still exist after 118 frames and be gone after 121.
        Host.Frame(118);
        Assert.True(fx != null);
        Host.Frame(3);
        Assert.True(fx == null);
        // Loading another scene keeps the object that has DonotDestroyObject and destroys the
        // plain one.
        SceneManager.LoadScene(1);
        Host.Frame();
        Assert.True(kept != null);
        Assert.True(plain == null);
    }
}
