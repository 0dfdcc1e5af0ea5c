// Stand-in for BepInEx, the host that loads the plugin: the attribute, base class and log it uses.
using System.Reflection;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin(string GUID, string Name, string Version) : Attribute
    {
        public string Name = Name;
    }

    public class PluginInfo
    {
        public string Location = "";
    }

    public class BaseUnityPlugin : MonoBehaviour
    {
        protected ManualLogSource Logger;
        public PluginInfo Info;

        protected BaseUnityPlugin()
        {
            Logger = new(GetType().GetCustomAttribute<BepInPlugin>()!.Name);
            Info = new() { Location = GetType().Assembly.Location };
        }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource(string sourceName)
    {
        public void LogInfo(object data) => Log("Info", data);
        public void LogWarning(object data) => Log("Warning", data);
        public void LogError(object data) => Log("Error", data);
        private void Log(string level, object data) => Console.WriteLine($"[{level}:{sourceName}] {data}");
    }
}

namespace HarmonyLib
{
    // HarmonyX, which BepInEx ships, patches one class with PatchAll(Type); Lib.Harmony does it so.
    public static class HarmonyXExtensions
    {
        public static void PatchAll(this Harmony harmony, Type type) => harmony.CreateClassProcessor(type).Patch();
    }
}
