// Stand-in for the engine's maths library (Brutal.Numerics): the vector, quaternion and colour types the mod uses.
namespace Brutal.Numerics;

public record struct double3(double X, double Y, double Z)
{
    public double Length() => Math.Sqrt(X * X + Y * Y + Z * Z);

    public static double3 operator +(double3 a, double3 b) => new(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
    public static double3 operator -(double3 a, double3 b) => new(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
    public static double3 operator *(double3 a, double s) => new(a.X * s, a.Y * s, a.Z * s);

    private static double3 Cross(double3 a, double3 b) =>
        new(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);

    /// <summary>Rotates this vector by the (unit) quaternion.</summary>
    public double3 Transform(doubleQuat q)
    {
        double3 u = new(q.X, q.Y, q.Z);
        double3 t = Cross(u, this) * 2;
        return this + t * q.W + Cross(u, t);
    }
}

public record struct doubleQuat(double X, double Y, double Z, double W)
{
    public static readonly doubleQuat Identity = new(0, 0, 0, 1);

    /// <summary>The rotation a followed by b: the product b * a.</summary>
    public static doubleQuat Concatenate(doubleQuat a, doubleQuat b) => new(
        b.W * a.X + b.X * a.W + b.Y * a.Z - b.Z * a.Y,
        b.W * a.Y - b.X * a.Z + b.Y * a.W + b.Z * a.X,
        b.W * a.Z + b.X * a.Y - b.Y * a.X + b.Z * a.W,
        b.W * a.W - b.X * a.X - b.Y * a.Y - b.Z * a.Z);

    public doubleQuat Inverse()
    {
        double n = X * X + Y * Y + Z * Z + W * W;
        return new(-X / n, -Y / n, -Z / n, W / n);
    }
}

public record struct float2(float X, float Y);

public record struct float4(float X, float Y, float Z, float W);

public record struct byte4(byte r, byte g, byte b, byte a);
