/*
 * Identity constants the main plugin class passes to its BepInPlugin attribute.
 */
namespace SkeegMainMenu;

public static class MyPluginInfo
{
    public const string PLUGIN_GUID = "SkeegMainMenu";
    public const string PLUGIN_NAME = "Skeeg main menu";
    public const string PLUGIN_VERSION = "1.0.0";
}
