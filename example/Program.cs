// Plays the host's part: BepInEx loads the plugin, then the game shows its main menu for a while.
using HarmonyLib;
using UnityEngine;
using Plugin = SkeegMainMenu.SkeegMainMenu;

new GameObject("BepInEx_Manager").AddComponent<Plugin>();
var room = MainMenuScene.Load();
float[] frameTimes = [0.01f, 0.02f, 0.05f];
var spun = 0f;
for (var frame = 0; frame < 120; frame++)
{
    Player.Frame(frameTimes[frame % 3]);
    // The spinners are added in the frame after Generated is set and turn from the next one.
    spun += frame > 4 ? Time.deltaTime : 0f;
    if (frame == 3)
    {
        LevelGenerator.Instance.Generated = true;
    }
}
new GameObject("Menu Page").AddComponent<MenuPageMain>().ButtonSocialMarketing();

var model = room.Find("Eegvil skeeg.");
var camera = CameraNoPlayerTarget.instance;
var at = camera.transform.position;
Console.WriteLine($"""

    After {spun:F2} s of spinning:
    model: {model?.gameObject.name} at {model?.position}, Speener at {model?.Find("Keedge")?.Find("Speener")?.localEulerAngles.y:F1} deg
    lobby shown: {room.Find("Lobby Landscape").gameObject.activeSelf}, truck shown: {room.Find("Truck Holder").Find("Truck").gameObject.activeSelf}
    camera: field of view {camera.GetComponent<Camera>().fieldOfView}, at {at}, {MathF.Sqrt(at.x * at.x + at.z * at.z):F2} from the axis, angles {camera.transform.localEulerAngles}, orbit {camera.transform.parent.localEulerAngles.y:F1} deg
    fog: {AccessTools.FieldRefAccess<EnvironmentDirector, Color>("FogColor")(EnvironmentDirector.Instance)}
    intro: {camera.GetComponent<CameraMainMenu>().introLerp}
    """);
