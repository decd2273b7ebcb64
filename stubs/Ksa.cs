// Stand-in for the game (KSA): a plain world whose bodies and vehicles move in straight lines, and the game's hooks
// that the mod patches. No physics and no rendering; just enough for the mod's code to run.
using System.Runtime.CompilerServices;
using Brutal.ImGuiApi;
using Brutal.Numerics;

namespace KSA;

public class Mod { }

/// <summary>Seconds since the game epoch.</summary>
public readonly struct SimTime(double seconds)
{
    public double Seconds() => seconds;
}

public readonly record struct StateVectors(double3 PositionCci, double3 VelocityCci);

/// <summary>
/// Keeps the state it was made from and moves in a straight line from it; its frame is the parent's CCI frame.
/// </summary>
public class Orbit(IParentBody parent, SimTime epoch, double3 positionCci, double3 velocityCci, byte4 colour)
{
    public IParentBody Parent => parent;
    public byte4 OrbitLineColor => colour;
    public doubleQuat Orb2ParentCci => doubleQuat.Identity;

    public doubleQuat GetOrb2ParentCci() => Orb2ParentCci;

    public static Orbit CreateFromStateCci(IParentBody parent, SimTime time, double3 positionCci, double3 velocityCci, byte4 colour) =>
        new(parent, time, positionCci, velocityCci, colour);

    public StateVectors GetStateVectorsAt(SimTime time) =>
        new(positionCci + velocityCci * (time.Seconds() - epoch.Seconds()), velocityCci);

    public double3 GetVelocityCciAt(SimTime time) => GetStateVectorsAt(time).VelocityCci;
}

public interface IParentBody
{
    List<Orbiter> Children { get; }
}

/// <summary>Anything on an orbit: a celestial or a vehicle.</summary>
public abstract class Orbiter(string name, Orbit orbit)
{
    public string Name => name;
    public Orbit Orbit { get; protected set; } = orbit;

    public double3 GetPositionOrb(SimTime time) => Orbit.GetStateVectorsAt(time).PositionCci;
}

/// <summary>A body; the home body has no orbit.</summary>
public class Celestial(string name, Orbit orbit, double sphereOfInfluence) : Orbiter(name, orbit), IParentBody
{
    public List<Orbiter> Children { get; } = new();
    public double SphereOfInfluence => sphereOfInfluence;

    public doubleQuat GetCci2Orb() => doubleQuat.Identity;

    public double3 GetVelocityCci(SimTime time) => Orbit.GetVelocityCciAt(time);
}

public class Vehicle(string name, Orbit orbit) : Orbiter(name, orbit)
{
    public IParentBody Parent => Orbit.Parent;

    public void Teleport(Orbit orbit, doubleQuat? rotation, double3? angularVelocity) => Orbit = orbit;
}

public class CelestialSystem(Celestial homeBody)
{
    public Celestial HomeBody => homeBody;
}

/// <summary>Keeps the lines drawn into it; the caller clears them each frame.</summary>
public class Viewport
{
    public readonly List<(IParentBody Body, double3 StartCci, double3 EndCci, byte4 Colour)> Lines = new();

    public void DrawLine(IParentBody body, double3 startCci, double3 endCci, byte4 colour) =>
        Lines.Add((body, startCci, endCci, colour));
}

public static class Universe
{
    public static CelestialSystem? CurrentSystem;
    private static double _elapsedSeconds;
    private static double _nextPlayerDeltaTime;

    public static double GetElapsedSeconds() => _elapsedSeconds;

    public static double GetJobSimStep(double seconds) => seconds;

    public static void ResetSimulationSpeed() { }

    public static void ApplyOrbitSolvers() { }

    public static void ExecuteNextOrbitSolvers(double seconds, double step) { }

    public static void ExecuteNextVehicleSolvers(double seconds, double step) => _nextPlayerDeltaTime = seconds;

    /// <summary>Applies a staged step only when it is forward: the comparison is the method's first read of the field.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void ApplyVehicleSolvers()
    {
        if (_nextPlayerDeltaTime > 0) _elapsedSeconds += _nextPlayerDeltaTime;
        _nextPlayerDeltaTime = 0;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void OnPreRender(Viewport inViewport) { }
}

public static class Program
{
    public static Vehicle? ControlledVehicle;
    public static bool DrawUI = true;
    public static readonly List<char> KeysReceived = new();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void OnKey(char key) => KeysReceived.Add(key);

    /// <summary>The game's UI pass.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void OnDrawUiThreadSafe() { }
}

public static class ImGuiHelper
{
    /// <summary>A menu item with a check mark: clicking it toggles the value.</summary>
    public static bool DrawMenuItem(string label, ref bool selected) => ImGui.Checkbox(label, ref selected);
}
