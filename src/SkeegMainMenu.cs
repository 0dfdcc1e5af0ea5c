/*
 * A BepInEx plugin that, on Awake, loads an asset bundle from beside the plugin assembly, takes a
 * prefab and a music clip from it, and only then applies its Harmony patches. A prefix on
 * TruckMenuAnimated.Start skips the truck animation and starts a coroutine that waits for level
 * generation to finish. The coroutine then spawns the prefab in the start room, swaps the menu
 * music, repositions and spins the camera, sets the fog color and hides the lobby landscape. Other
 * patches change the main-menu camera's introLerp and replace the social-marketing button's
 * action. Every static patch and helper reaches configuration and assets through Instance, which
 * Awake sets.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using BepInEx;
using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;

namespace SkeegMainMenu;

[BepInPlugin(MyPluginInfo.PLUGIN_GUID, MyPluginInfo.PLUGIN_NAME, MyPluginInfo.PLUGIN_VERSION)]
public class SkeegMainMenu : BaseUnityPlugin
{
    /// <summary>
    /// A file name, joined to the plugin assembly's directory in Awake.
    /// </summary>
    public string assetBundleName = "skeeg";
    /// <summary>
    /// Name given to the spawned prefab instance, not a lookup key.
    /// </summary>
    public string gameobjectName = "Eegvil skeeg.";

    public Vector3 assetPosition = Vector3.zero;
    public float cameraFov = 95f;
    public Vector3 playerParentPosition = Vector3.zero;
    public Vector3 playerParentRotation = Vector3.zero;
    public Vector3 playerPosition = new(0f, 1.4f, -8f);
    public Vector3 playerEulerAngles = new(-25f, 0f, 0f);
    public Color backgroundColor = Color.black;

    /// <summary>
    /// Degrees per second for the camera rig's spinner; at -30, one full turn takes 12 seconds.
    /// </summary>
    public float playerSpeenSpeed = -30f;
    public float skeegahedronSpeenSpeed = 45f;
    /// <summary>
    /// Set by the first Awake; static patches and helpers depend on it being non-null.
    /// </summary>
    public static SkeegMainMenu Instance;
    internal new static ManualLogSource Logger = null!;
    public Harmony harmony = null!;

    public AssetBundle assetBundle = null!;

    public GameObject skeegAsset = null!;

    public AudioClip skeegMusic = null!;
    private void Awake()
    {
        // A second plugin component destroys only itself, leaving the first as Instance.
        if (Instance != null)
        {
            Destroy(this);
            return;
        }
        
        Instance = this;
        Logger = base.Logger;
        
        Logger.LogInfo("Loading SkeegMainMenu.");

        harmony = new Harmony("at.zendedex.SkeegMainMenu");

        // If any loading step throws, Awake returns before PatchAll, so no patch is applied and
        // the menu runs unchanged.
        try
        {
            var location = Path.GetDirectoryName(Info.Location);
            LoadAssetBundle(Path.Join(location, assetBundleName));
            LoadAssetsFromBundle();
        }
        catch (Exception ex)
        {
            Logger.LogError("Asset loading failed, Canceling loading mod.");
            Logger.LogError(ex);
            return;
        }
        

        Logger.LogInfo("Patching..");
        harmony.PatchAll(typeof(SkeegMainMenu));

        Logger.LogInfo("Plugin SkeegMainMenu is loaded!");


    }

    private void LoadAssetBundle(string bundlePath)
    {
        Logger.LogInfo("Loading AssetBundle from " + bundlePath + "..");
        // LoadFromFile returns null on failure; GetAllAssetNames would then throw, which the try
        // block in Awake catches.
        assetBundle = AssetBundle.LoadFromFile(bundlePath);
        
        Logger.LogInfo("AssetBundle loaded!");
        var assetNames = assetBundle.GetAllAssetNames();
        Logger.LogInfo($"found {assetNames.Length} assets");
        Logger.LogInfo("\n" + string.Join("\n", assetNames));
    }
    private void LoadAssetsFromBundle()
    {
        Logger.LogInfo("Loading assets");
        // Both assets are looked up by name inside the bundle.
        skeegAsset = assetBundle.LoadAsset<GameObject>("Skeeg");
        skeegMusic = assetBundle.LoadAsset<AudioClip>("SkeegMusic");
        Logger.LogInfo("Loaded assets");
    }

    /// <summary>
    /// Returning false skips the original Start. The coroutine runs on the plugin rather than the
    /// truck, because the truck's GameObject is deactivated right after, which would stop
    /// coroutines it hosts.
    /// </summary>
    [HarmonyPatch(typeof(TruckMenuAnimated), "Start")]
    [HarmonyPrefix]
    private static bool ReplaceTruckStart(TruckMenuAnimated __instance)
    {
        // The start room is taken to be the truck's grandparent transform.
        Instance.StartCoroutine(Instance.KeegRoutine(__instance.transform.parent.parent));
        __instance.gameObject.SetActive(false);
        return false;
    }

    private IEnumerator KeegRoutine(Transform startRoom)
    {
        // With no LevelGenerator, nothing is spawned and the lobby stays visible.
        if (!LevelGenerator.Instance)
        {
            Logger.LogError("Level generator is null, cant safely disable lobby.");
            yield break;
        }

        // Waits one frame per check until generation finishes, so the start room's children exist
        // before they are changed.
        while (!LevelGenerator.Instance.Generated)
        {
            yield return null;
        }

        InitializeSkeegs(startRoom);
    }
    

    private static void InitializeSkeegs(Transform startRoom)
    {
        Logger.LogInfo("Initializing skeeg (and lobotomizing the truck animator)!!");
        // A missing StartRoom component only logs a warning; setup continues.
        if (!startRoom.gameObject.TryGetComponent<StartRoom>(out _))
        {
            Logger.LogWarning("Startroom doesnt have startroom component");
        }
        LoadSkeegModel(Instance.skeegAsset, startRoom);

        DoSkeegMusic(Instance.skeegMusic);
        DoCameraOverrides();
        SetEnvironmentColor();
        
        var lobby = startRoom.Find("Lobby Landscape").gameObject;

        // you are NOT doing this !! !
        lobby.SetActive(false);
    }

    private static void LoadSkeegModel(GameObject prefab, Transform startRoom)
    {
        // Parented to the start room, but then placed at assetPosition in world space.
        var skeeg = Instantiate(prefab, startRoom);

        skeeg.transform.position = Instance.assetPosition;
        skeeg.name = Instance.gameobjectName;
        Logger.LogInfo("Skeeg initialized.");

        TrySpinNestedSpeener(skeeg);
    }
    
    /// <summary>
    /// Expects a child path Keedge/Speener under the spawned root. A missing child makes the
    /// chained call throw, and the catch turns that into a warning so the rest of setup still runs.
    /// </summary>
    private static void TrySpinNestedSpeener(GameObject skeeg)
    {
        try
        {
            var speener = skeeg.transform.Find("Keedge").Find("Speener");

            speener.gameObject.AddComponent<EegSpinner>().degreesPerSecond = Instance.skeegahedronSpeenSpeed;
        }
        catch (Exception ex)
        {
            Logger.LogWarning(
                "You've changed the keeg assetbundle without keeping the spinner at \"asset/Keedge/Speener\"! this resulted in failing to put a eegspinner onto the speener element.");
            Logger.LogWarning(ex);
        }
    }
    
    public static void DoCameraOverrides()
    {
        Logger.LogInfo("Setting camera info");

        if (!CameraNoPlayerTarget.instance)
        {
            Logger.LogError(
                "There's no mock camera in the menu scene, somethings wrong! cant do camera overrides.");
            return;
        }

        var eegCamera = CameraNoPlayerTarget.instance;
        
        // Field of view is applied first, before the pose and the spinner are set.
        eegCamera.GetComponent<Camera>().fieldOfView = Instance.cameraFov;

        var parent = eegCamera.transform.parent;
        
        // The parent gets a local pose and the camera a world position with local angles. The
        // spinner then turns the parent, so the camera circles the parent's Y axis.
        parent.localPosition = Instance.playerParentPosition;
        parent.localEulerAngles = Instance.playerParentRotation;

        var trans = eegCamera.transform;
        trans.position = Instance.playerPosition;
        trans.localEulerAngles = Instance.playerEulerAngles;

        parent.gameObject.AddComponent<EegSpinner>().degreesPerSecond = Instance.playerSpeenSpeed;
    }
    public static void SetEnvironmentColor()
    {
        Logger.LogInfo("Doing enviornment overrides.");

        if (!EnvironmentDirector.Instance)
        {
            Logger.LogError(
                "Level generator instance was null, cant do environment overrides.");
            return;
        }

        // Writes the non-public FogColor field by name through a Harmony field reference.
        AccessTools.FieldRefAccess<EnvironmentDirector, Color>("FogColor")(EnvironmentDirector.Instance) = Instance.backgroundColor;
    }

    private static void DoSkeegMusic(AudioClip skeegMusic = null)
    {
        // A null argument falls back to the clip loaded from the bundle.
        skeegMusic ??= Instance.skeegMusic;

        Logger.LogInfo("Setting skeeg music");

        if (!ConstantMusic.instance)
        {
            Logger.LogError(
                "Constant music instance was null, cant do music overrides.");
            return;
        }
        AccessTools.FieldRefAccess<ConstantMusic, AudioClip>("clip")(ConstantMusic.instance) = skeegMusic;
        // The setup flag is cleared right after the clip is replaced; both are non-public fields
        // written by name.
        AccessTools.FieldRefAccess<ConstantMusic, bool>("setup")(ConstantMusic.instance) = false;
    }
    
    [HarmonyPatch(typeof(CameraMainMenu), nameof(CameraMainMenu.Awake))]
    [HarmonyPostfix]
    private static void DisableMainMenuAnimation(CameraMainMenu __instance)
    {
        // Runs after the original Awake, so this value overrides whatever Awake assigned.
        __instance.introLerp = 1f;
    }


    [HarmonyPatch(typeof(MenuPageMain), nameof(MenuPageMain.ButtonSocialMarketing))]
    [HarmonyPrefix]
    private static bool ReplaceSocialButton()
    {
        Application.OpenURL("https://www.youtube.com/watch?v=wE4YL4Ehqhg");
        return false;
    }

}
