/*
 * Keeps state-vector samples parsed from an OEM text file, turns the latest sample at or before a
 * requested time into an orbit around a given body, and draws the sampled path as line segments.
 * ReadFile returns null when no line matches, so a trajectory it builds holds at least one sample.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Brutal.Numerics;
using KSA;

namespace OemLoader;

public readonly partial struct EphemerisTrajectory
{
    private readonly List<OemDataLine> _trajectory;

    public DateTime StartTime => _trajectory.First().Epoch;
    public DateTime EndTime => _trajectory.Last().Epoch;
    public int Count => _trajectory.Count;

    private EphemerisTrajectory(List<OemDataLine> trajectory)
    {
        _trajectory = trajectory;
    }

    public Orbit? OrbitForTime(DateTime time, IParentBody body, byte4 colour)
    {
        if (_trajectory.First().Epoch > time || time > _trajectory.Last().Epoch)
            return null;

        // Relies on ascending epochs because TakeWhile stops at the first later sample: with
        // samples at 00:00, 00:01 and 00:02, a time of 00:01:30 yields the 00:01 sample.
        return _trajectory.TakeWhile(line => line.Epoch <= time).Last().AsOrbit(body, colour);
    }

    /// <summary>
    /// Draws the recorded path around the body: a line between each pair of consecutive data lines' positions.
    /// </summary>
    public void DrawTrajectory(Viewport viewport, IParentBody body, byte4 colour)
    {
        for (int i = 1; i < _trajectory.Count; i++)
            viewport.DrawLine(body, _trajectory[i - 1].Position, _trajectory[i].Position, colour);
    }

    [GeneratedRegex(@"^\d{4}-\d{2}-\d{2}T\d{2}:\d{2}:\d{2}(.\d{3})?(\s+-?\d+(.\d+)){6,}$")]
    private static partial Regex OemLineRegex { get; }

    public static EphemerisTrajectory? ReadFile(string path)
    {
        List<OemDataLine> lines = new();

        foreach (string line in File.ReadAllLines(path))
        {
            // Non-matching lines are skipped silently, and columns beyond the six numbers are
            // accepted.
            if (!OemLineRegex.IsMatch(line)) continue;

            lines.Add(new OemDataLine(line));
        }

        if (lines.Count == 0) return null;

        return new EphemerisTrajectory(lines);
    }
}
