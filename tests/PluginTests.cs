/*
 * Drives the plugin through the stub engine and checks the scene state and Console output it
 * leaves. The constructor captures Console in log, empties the player loop and saves the bundle
 * file. Dispose writes the bundle back, drops Plugin.Instance and removes the plugin's Harmony
 * patches, so each test starts from the same state. Menu runs two frames around setting Generated,
 * and most scene tests share it.
 */
using HarmonyLib;
using UnityEngine;
using Xunit;
using Plugin = SkeegMainMenu.SkeegMainMenu;

// One class, so the tests run in order on the shared engine and patches.
public class PluginTests : IDisposable
{
    private readonly StringWriter log = new();
    private readonly string bundle = Path.Join(AppContext.BaseDirectory, "skeeg");
    private readonly string saved;

    public PluginTests()
    {
        Console.SetOut(log);
        // Objects from earlier tests stay in memory, but once they are off this list they never
        // get Start, Update or coroutine steps again.
        Player.behaviours.Clear();
        saved = File.ReadAllText(bundle);
    }

    public void Dispose()
    {
        File.WriteAllText(bundle, saved);
        Plugin.Instance = null!;
        new Harmony("tests").UnpatchAll("at.zendedex.SkeegMainMenu");
    }

    // Loads the plugin, then the menu, and generates the level after one frame.
    private static Transform Menu()
    {
        new GameObject().AddComponent<Plugin>();
        var room = MainMenuScene.Load();
        Player.Frame(0.02f);
        // Set between the frames so code that polls Generated sees it false on the first frame and
        // true on the second.
        LevelGenerator.Instance.Generated = true;
        Player.Frame(0.02f);
        return room;
    }

    [Fact]
    public void LoadsOnceAndPatches()
    {
        new GameObject().AddComponent<Plugin>();
        // The cast uses the stub's bool operator, which is false for null or destroyed objects.
        // AddComponent never returns null and runs Awake itself, so false means this second plugin
        // is already destroyed.
        Assert.False((bool)new GameObject().AddComponent<Plugin>());
        Assert.Equal("Skeeg", Plugin.Instance.skeegAsset.name);
        // One prefix after two plugins shows that the second plugin added no patch.
        Assert.Single(Harmony.GetPatchInfo(AccessTools.Method(typeof(TruckMenuAnimated), "Start")).Prefixes);
    }

    [Fact]
    public void MissingBundlePatchesNothing()
    {
        File.Delete(bundle);
        var room = Menu();
        Assert.Contains("Asset loading failed, Canceling loading mod.", log.ToString());
        Assert.Contains("Truck animation started.", log.ToString());
        Assert.True(room.Find("Lobby Landscape").gameObject.activeSelf);
        // Zero is the stub's own Awake value; SkipsCameraIntro expects 1 when the patch is active.
        Assert.Equal(0f, CameraNoPlayerTarget.instance.GetComponent<CameraMainMenu>().introLerp);
    }

    [Fact]
    public void ReplacesMenuScene()
    {
        var room = Menu();
        var model = room.Find("Eegvil skeeg.");
        var camera = CameraNoPlayerTarget.instance.transform;
        Assert.Equal("(0.00, 0.00, 0.00)", model.position.ToString());
        Assert.False(room.Find("Lobby Landscape").gameObject.activeSelf);
        Assert.False(room.Find("Truck Holder").Find("Truck").gameObject.activeSelf);
        Assert.DoesNotContain("Truck animation started.", log.ToString());
        Assert.Equal(95f, camera.GetComponent<Camera>().fieldOfView);
        Assert.Equal("(0.00, 1.40, -8.00)", camera.position.ToString());
        Assert.Equal("(-25.00, 0.00, 0.00)", camera.localEulerAngles.ToString());
        Assert.Equal(Color.black, AccessTools.FieldRefAccess<EnvironmentDirector, Color>("FogColor")(EnvironmentDirector.Instance));
        for (var frame = 0; frame < 50; frame++)
        {
            Player.Frame(0.02f);
        }
        Assert.Contains("Playing SkeegMusic", log.ToString());
        Assert.Equal(330f, camera.parent.localEulerAngles.y, 0.01f);
        // Compared within 0.01 because the angle builds up over many frames of float steps.
        Assert.Equal(45f, model.Find("Keedge").Find("Speener").localEulerAngles.y, 0.01f);
    }

    [Fact]
    public void MenuStaysWithoutLevelGenerator()
    {
        new GameObject().AddComponent<Plugin>();
        var room = MainMenuScene.Load();
        LevelGenerator.Instance = null!;
        Player.Frame(0.02f);
        Assert.Contains("Level generator is null", log.ToString());
        Assert.True(room.Find("Lobby Landscape").gameObject.activeSelf);
    }

    [Fact]
    public void BundleWithoutSpeenerStillShowsModel()
    {
        // Neither line has child paths after a space, so the stub loads the Skeeg prefab with no
        // Keedge or Speener children.
        File.WriteAllText(bundle, "assets/skeeg.prefab\nassets/skeegmusic.ogg");
        Assert.True(Menu().Find("Eegvil skeeg.").gameObject.activeSelf);
        Assert.Contains("without keeping the spinner", log.ToString());
    }

    [Fact]
    public void SpinsAtTheSameSpeedAtAnyFrameRate()
    {
        foreach (var frames in new[] { 10, 100 })
        {
            var spinner = new GameObject().AddComponent<SkeegMainMenu.EegSpinner>();
            for (var frame = 0; frame < frames; frame++)
            {
                // Both runs span one second (10 frames of 0.1 or 100 of 0.01), so equal angles
                // show the turn scales with deltaTime; the earlier spinner keeps ticking but is
                // not checked.
                Player.Frame(1f / frames);
            }
            Assert.Equal(270f, spinner.transform.localEulerAngles.y, 0.01f);
        }
    }

    [Fact]
    public void SkipsCameraIntro()
    {
        new GameObject().AddComponent<Plugin>();
        Assert.Equal(1f, new GameObject().AddComponent<CameraMainMenu>().introLerp);
    }

    [Fact]
    public void SocialButtonOpensLink()
    {
        new GameObject().AddComponent<Plugin>();
        new GameObject().AddComponent<MenuPageMain>().ButtonSocialMarketing();
        Assert.Contains("Opening https://www.youtube.com/watch?v=wE4YL4Ehqhg", log.ToString());
        // The absent stub message shows the original method was skipped.
        Assert.DoesNotContain("Social marketing page shown.", log.ToString());
    }
}
