/*
 * Provides the ImGui window that loads an OEM file, shows its time range and moves the controlled
 * vehicle onto the recorded trajectory at a chosen time. Render runs once per UI draw and loads
 * the file into Ephemeris when the button is pressed. Both the "Go to now" button and the time
 * slider feed GoToTime. GoToTime builds an orbit from the ephemeris and re-bases it onto a child
 * body whose sphere of influence contains the position. It then advances the universe solvers to
 * that time and teleports the vehicle. The Harmony patches read Typing and DrawRealTrajectory each
 * frame.
 */
using System.Runtime.InteropServices;
using Brutal.ImGuiApi;
using Brutal.Logging;
using Brutal.Numerics;
using KSA;

namespace OemLoader;

public class MainWindow
{
    public bool Open;
    private string title;
    public bool DrawRealTrajectory;

    public MainWindow(string title)
    {
        this.title = title;
    }

    public bool Typing { get; private set; }

    public EphemerisTrajectory? Ephemeris { get; private set; }

    /// <summary>
    /// The trajectory is interpreted around the current system's home body, falling back to the
    /// vehicle's parent only when there is no current system or home body.
    /// </summary>
    public IParentBody? ParentBody => Universe.CurrentSystem?.HomeBody ?? Program.ControlledVehicle?.Parent;

    private readonly ImInputString _filename = new(32767, ReadOnlySpan<byte>.Empty);

    private string? _errorMessage;

    /// <summary>
    /// Slider position in DateTime ticks, reset to the ephemeris start whenever a file loads.
    /// </summary>
    private long _sliderTicks = 0;

    private void GoToTime(DateTime time)
    {
        if (Program.ControlledVehicle == null ||
            Ephemeris is not { } ephemeris ||
            ParentBody is not { } body) return;

        if (ephemeris.OrbitForTime(time, body, Program.ControlledVehicle.Orbit.OrbitLineColor) is not { } targetOrbit) return;

        // Simulation time is seconds since KsaEpoch, the same scale AsOrbit uses for sample
        // epochs.
        SimTime t = new((time - OemLoader.KsaEpoch).TotalSeconds);
        double3 vehiclePos = targetOrbit.GetStateVectorsAt(t).PositionCci;

        // Check children of the parent body to see if the ephemeris is relative to a child
        foreach (var thing in body.Children)
        {
            if (thing is Celestial c)
            {
                double soi = c.SphereOfInfluence;
                double3 celestialPos = thing.GetPositionOrb(t).Transform(c.Orbit.GetOrb2ParentCci());
                double3 relPos = vehiclePos - celestialPos;

                // Children whose sphere of influence does not contain the ephemeris position leave
                // the orbit relative to the parent.
                if (relPos.Length() > soi) continue;

                // transform state vectors to relative to child
                var undo = doubleQuat.Concatenate(c.GetCci2Orb(), c.Orbit.Orb2ParentCci).Inverse();
                double3 cPos = relPos.Transform(undo);
                double3 cVel = (targetOrbit.GetVelocityCciAt(t) - c.GetVelocityCci(t)).Transform(undo);

                targetOrbit = Orbit.CreateFromStateCci(c, t, cPos, cVel, targetOrbit.OrbitLineColor);
            }
        }

        // Seconds from the current simulation time to the target, negative when jumping back.
        var toStep = t.Seconds() - Universe.GetElapsedSeconds();
        var simStep = Universe.GetJobSimStep(toStep);

        Universe.ApplyVehicleSolvers();
        Universe.ApplyOrbitSolvers();
        Universe.ResetSimulationSpeed();
        Universe.ExecuteNextOrbitSolvers(toStep, simStep);
        Universe.ExecuteNextVehicleSolvers(toStep, simStep);
        Universe.ApplyVehicleSolvers();
        Universe.ApplyOrbitSolvers();

        // Teleports only after the universe solvers have been executed and applied for the step.
        Program.ControlledVehicle.Teleport(targetOrbit, rotation: null, angularVelocity: null);

        DefaultCategory.Log.Debug($"OemLoader: Jumped to time {time} from ephemeris");
    }

    public void Render()
    {
        // Cleared every frame so key input is not blocked while the window is closed or hidden. It
        // is set again at the end only if this window has focus and ImGui wants the keyboard.
        Typing = false;

        if (!Open || !Program.DrawUI) return;

        ImGui.SetNextWindowSize(new(500, 300), ImGuiCond.Once);
        ImGui.SetNextWindowSizeConstraints(new(200, 200), new(2000, 2000));

        if (ImGui.Begin(title, ref Open))
        {
            var isWindows = RuntimeInformation.IsOSPlatform(OSPlatform.Windows);

            ImGui.InputTextWithHint("OEM file path", isWindows ? "C:\\Users\\User\\OEM.asc" : "/home/user/OEM.asc", _filename);

            if (ImGui.Button("Load OEM file"))
            {
                try
                {
                    DefaultCategory.Log.Debug($"OemLoader: Attempting to load ephemeris from {_filename}...");
                    Ephemeris = EphemerisTrajectory.ReadFile(_filename.ToString());
                    if (Ephemeris is { } eph)
                    {
                        _sliderTicks = eph.StartTime.Ticks;
                        _errorMessage = null;
                        DefaultCategory.Log.Info($"OemLoader: Loaded ephemeris from {_filename} ({eph.Count} entries from {eph.StartTime} to {eph.EndTime})");
                    }
                    else
                    {
                        _errorMessage = "Could not find any ephemeris data in file";
                        DefaultCategory.Log.Warning($"OemLoader: Could not find any ephemeris data in {_filename}");
                    }
                }
                catch (Exception e)
                {
                    _errorMessage = $"Failed to open file:\n{e}";
                    DefaultCategory.Log.Warning($"OemLoader: Failed to open ephemeris file {_filename}:\n{e}");
                }
            }

            if (_errorMessage != null)
            {
                ImGui.TextColored(new(0.863f, 0.196f, 0.184f, 1f), _errorMessage);
            }

            if (Ephemeris is { } ephemeris)
            {
                if (Program.ControlledVehicle != null)
                {
                    ImGui.Text($"Loaded ephemeris valid from {ephemeris.StartTime} to {ephemeris.EndTime}");
                    ImGui.Checkbox("Draw trajectory", ref DrawRealTrajectory);

                    var now = DateTime.UtcNow;
                    if (ephemeris.StartTime <= now && now <= ephemeris.EndTime)
                    {
                        if (ImGui.Button("Go to now")) GoToTime(now);
                    }

                    long minTime = ephemeris.StartTime.Ticks, maxTime = ephemeris.EndTime.Ticks;
                    unsafe
                    {
                        // The field lives on a class instance, so it is pinned while ImGui writes
                        // through the pointer. The slider clamps it between the start and end
                        // ticks.
                        fixed (long* sliderTicks = &_sliderTicks)
                        {
                            ImGui.SliderScalar("Time", ImGuiDataType.U64, sliderTicks, &minTime, &maxTime, "", ImGuiSliderFlags.AlwaysClamp | ImGuiSliderFlags.NoRoundToFormat);
                        }
                    }

                    DateTime sliderTime = new(_sliderTicks);
                    if (ImGui.Button($"Go to {sliderTime}")) GoToTime(sliderTime);
                }
            }

            Typing = ImGui.IsWindowFocused() && ImGui.GetIO().WantCaptureKeyboard;
        }

        ImGui.End();
    }
}
