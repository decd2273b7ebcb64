/*
 * Parses one whitespace-separated OEM data line into an epoch, a position in kilometres and a
 * velocity in kilometres per second, and converts it to an orbit around a given body in metres.
 */
using System.Globalization;
using Brutal.Numerics;
using KSA;

namespace OemLoader;

public struct OemDataLine
{
    public DateTime Epoch;
    public double3 PositionKm;
    /// <summary>
    /// Converts to metres, so 7000 km becomes 7,000,000.
    /// </summary>
    public double3 Position => PositionKm * 1000;
    public double3 VelocityKmS;
    public double3 Velocity => VelocityKmS * 1000;

    public OemDataLine(string line)
    {
        // Only the first seven fields are read, so any extra columns are ignored.
        var split = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);

        // The FFF specifier makes the fraction optional, matching the regex's optional
        // milliseconds.
        Epoch = DateTime.ParseExact(split[0], "yyyy-MM-dd'T'HH:mm:ss.FFF", CultureInfo.InvariantCulture);
        PositionKm = new(
            double.Parse(split[1], CultureInfo.InvariantCulture),
            double.Parse(split[2], CultureInfo.InvariantCulture),
            double.Parse(split[3], CultureInfo.InvariantCulture));
        VelocityKmS = new(
            double.Parse(split[4], CultureInfo.InvariantCulture),
            double.Parse(split[5], CultureInfo.InvariantCulture),
            double.Parse(split[6], CultureInfo.InvariantCulture));
    }

    public Orbit AsOrbit(IParentBody parentBody, byte4 colour) => Orbit.CreateFromStateCci(
        parentBody,
        new((Epoch - OemLoader.KsaEpoch).TotalSeconds),
        Position,
        Velocity,
        colour);
}
