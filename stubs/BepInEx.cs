// A stand-in for BepInEx, the mod loader, not that library.
using System;

namespace BepInEx;

public class BepInPlugin : Attribute
{
    /// <summary>
    /// Ignores its arguments; BepInEx keeps them as the plugin's GUID, Name and Version.
    /// </summary>
    public BepInPlugin(string guid, string name, string version)
    {
    }
}

public class BepInDependency : Attribute
{
    public BepInDependency(string guid)
    {
    }
}

public class BaseUnityPlugin : UnityEngine.MonoBehaviour
{
    protected ManualLogSource Logger { get; }

    protected BaseUnityPlugin() => Logger = new ManualLogSource(GetType().Name);
}

public class ManualLogSource
{
    private readonly string m_sourceName;

    public ManualLogSource(string sourceName) => m_sourceName = sourceName;

    public void LogInfo(object data) => Console.WriteLine($"[Info   :{m_sourceName}] {data}");
    public void LogError(object data) => Console.WriteLine($"[Error  :{m_sourceName}] {data}");
}

// The mod loader's Harmony has UnpatchSelf; Lib.Harmony 2.4.3 has not.
public static class HarmonyExtensions
{
    public static void UnpatchSelf(this HarmonyLib.Harmony harmony) => harmony.UnpatchAll(harmony.Id);
}
