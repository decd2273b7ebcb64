/*
 * Serves as the StarMap mod entry point. The constructor creates the window and records the first
 * instance. Harmony patches in this assembly are applied once all mods have loaded and removed on
 * unload, and the mod-menu entry toggles the window.
 */
using KSA;
using Brutal.Logging;
using HarmonyLib;
using ModMenu;
using StarMap.API;
using System.Reflection;

namespace OemLoader;

[StarMapMod]
public class OemLoader
{
    /// <summary>
    /// Zero point for simulation time; data-line epochs are converted to seconds since it.
    /// </summary>
    public static readonly DateTime KsaEpoch = new(2025, 11, 30, 0, 0, 0);

    public readonly string? Version;
    public static OemLoader? Instance { get; private set; }
    public readonly MainWindow Window;

    private static Harmony? _harmony = new("OemLoader");

    public OemLoader()
    {
        Version = typeof(OemLoader).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;
        Window = new($"OemLoader {Version}");

        // Later instances still build their own window but are not reachable through Instance.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            DefaultCategory.Log.Warning("OemLoader: created multiple mod instances");
        }
    }

    [StarMapImmediateLoad]
    public void Init(Mod definingMod)
    {
        DefaultCategory.Log.Info($"OemLoader {Version} loaded");
    }

    [StarMapAllModsLoaded]
    public void FullyLoaded()
    {
        _harmony?.PatchAll(typeof(OemLoader).Assembly);
    }

    [StarMapUnload]
    public void Unload()
    {
        _harmony?.UnpatchAll("OemLoader");
        _harmony = null;
    }

    [ModMenuEntry("OemLoader")]
    public static void DrawMenu()
    {
        if (Instance == null) return;
        KSA.ImGuiHelper.DrawMenuItem("Ephemeris Loader", ref Instance.Window.Open);
    }
}
