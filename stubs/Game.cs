// Stand-in for the game: the classes the plugin patches or changes, and its main menu scene.
using UnityEngine;

/// <summary>
/// Gives the game's menu classes only singletons set in Awake, a few fields and bodies that log a
/// line; MainMenuScene.Load builds the start room with its lobby and truck, the level generator,
/// environment, music and a camera under a holder, and returns the room's transform.
/// </summary>
public class TruckMenuAnimated : MonoBehaviour
{
    private void Start() => Console.WriteLine("Truck animation started.");
}

public class LevelGenerator : MonoBehaviour
{
    public static LevelGenerator Instance = null!;
    public bool Generated;
    private void Awake() => Instance = this;
}

public class StartRoom : MonoBehaviour
{
}

public class CameraNoPlayerTarget : MonoBehaviour
{
    public static CameraNoPlayerTarget instance = null!;
    private void Awake() => instance = this;
}

public class EnvironmentDirector : MonoBehaviour
{
    public static EnvironmentDirector Instance = null!;
    private Color FogColor = new(0.4f, 0.45f, 0.5f);
    private void Awake() => Instance = this;
}

public class ConstantMusic : MonoBehaviour
{
    public static ConstantMusic instance = null!;
    private AudioClip clip = new() { name = "Menu Music" };
    private bool setup;
    private void Awake() => instance = this;

    private void Update()
    {
        if (!setup)
        {
            setup = true;
            Console.WriteLine("Playing " + clip.name);
        }
    }
}

public class CameraMainMenu : MonoBehaviour
{
    public float introLerp;
    public void Awake() => introLerp = 0f;
}

public class MenuPageMain : MonoBehaviour
{
    public void ButtonSocialMarketing() => Console.WriteLine("Social marketing page shown.");
}

public static class MainMenuScene
{
    // Builds the scene as the game's menu has it; gives the start room.
    public static Transform Load()
    {
        var room = new GameObject("Start Room");
        room.AddComponent<StartRoom>();
        room.transform.localPosition = new(4f, 0f, 10f);
        room.transform.localEulerAngles = new(0f, 90f, 0f);
        room.transform.AddChild("Lobby Landscape");
        room.transform.AddChild("Truck Holder").AddChild("Truck").gameObject.AddComponent<TruckMenuAnimated>();
        new GameObject("Level Generator").AddComponent<LevelGenerator>();
        new GameObject("Environment").AddComponent<EnvironmentDirector>();
        new GameObject("Music").AddComponent<ConstantMusic>();
        var camera = new GameObject("Camera Holder").transform.AddChild("Camera");
        camera.parent.localPosition = new(4f, 2f, 3f);
        camera.parent.localEulerAngles = new(0f, 20f, 0f);
        camera.localPosition = new(0f, 1f, -5f);
        camera.gameObject.AddComponent<Camera>();
        camera.gameObject.AddComponent<CameraNoPlayerTarget>();
        camera.gameObject.AddComponent<CameraMainMenu>();
        return room.transform;
    }
}
