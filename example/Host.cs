// The host's part, done in play by the game, the mod loader and the menu mod: builds a small world, loads the mod as
// the loader does, and runs one frame of the game for each line of standard input (see README.md).
using System.Globalization;
using System.Reflection;
using Brutal.ImGuiApi;
using Brutal.Numerics;
using KSA;
using ModMenu;
using StarMap.API;

namespace OemLoader.Example;

public static class Host
{
    public static readonly Celestial Earth = new("Earth", null!, double.PositiveInfinity);
    public static readonly Celestial Moon = new("Moon",
        Orbit.CreateFromStateCci(Earth, new(0), new(384400e3, 0, 0), new(0, 1022, 0), new(128, 128, 128, 255)), 66100e3);
    public static readonly Vehicle Vehicle = new("Vehicle",
        Orbit.CreateFromStateCci(Earth, new(0), new(7000e3, 0, 0), new(0, 7500, 0), new(255, 255, 0, 255)));
    public static readonly Viewport Viewport = new();
    private static readonly Assembly ModAssembly = Assembly.Load("OemLoader");
    private static object? _mod;

    public static void Main()
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Start();
        for (string? line; (line = Console.ReadLine()) != null;)
        {
            Frame(line);
            Console.WriteLine(Describe());
        }
        Unload();
    }

    /// <summary>Builds the world and loads the mod, once a process.</summary>
    public static void Start()
    {
        if (_mod != null) return;
        Earth.Children.AddRange([Moon, Vehicle]);
        Universe.CurrentSystem = new(Earth);
        Program.ControlledVehicle = Vehicle;
        _mod = Activator.CreateInstance(ModAssembly.GetTypes().First(t => t.IsDefined(typeof(StarMapModAttribute))));
        Call<StarMapImmediateLoadAttribute>(new Mod());
        Call<StarMapAllModsLoadedAttribute>();
    }

    public static void Unload() => Call<StarMapUnloadAttribute>();

    private static void Call<T>(params object[] args) where T : Attribute
    {
        foreach (MethodInfo method in _mod!.GetType().GetMethods().Where(m => m.IsDefined(typeof(T))))
            method.Invoke(_mod, args);
    }

    /// <summary>One frame; input is "label" to click, or "label=value" to type into a field or drag a slider.</summary>
    public static void Frame(string input)
    {
        ImGui.NewFrame();
        int split = input.IndexOf('=');
        string typed = split < 0 ? "" : input[(split + 1)..];
        if (input != "") ImGui.Input[split < 0 ? input : input[..split]] = typed;

        foreach (MethodInfo entry in ModAssembly.GetTypes().SelectMany(t => t.GetMethods())
                     .Where(m => m.IsDefined(typeof(ModMenuEntryAttribute))))
            entry.Invoke(null, null);
        Program.OnDrawUiThreadSafe();
        Viewport.Lines.Clear();
        Universe.OnPreRender(Viewport);

        foreach (char key in typed) Program.OnKey(key);
    }

    public static string Describe()
    {
        double seconds = Universe.GetElapsedSeconds();
        var lines = Viewport.Lines;
        return string.Join('\n', ImGui.Lines) +
               $"\n-- time {OemLoader.KsaEpoch.AddSeconds(seconds):yyyy-MM-ddTHH:mm:ss.fff}" +
               $"; vehicle around {((Orbiter)Vehicle.Parent).Name} at {Km(Vehicle.GetPositionOrb(new(seconds)))} km" +
               $"; keys that reached the game: {Program.KeysReceived.Count}" +
               $"; trajectory lines drawn: {lines.Count}" +
               (lines.Count > 0 ? $" from {Km(lines[0].StartCci)} to {Km(lines[^1].EndCci)} km" : "");
    }

    private static string Km(double3 v) => FormattableString.Invariant($"({v.X / 1000:0.#}, {v.Y / 1000:0.#}, {v.Z / 1000:0.#})");
}
