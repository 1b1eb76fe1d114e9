// Stand-in for the ODA Drawings SDK's Teigha.Geometry and Teigha.Colors, which can't be had here:
// plain values, written into the stand-in's text drawing by their ToString.
using System.Globalization;

namespace Teigha.Geometry
{
    public struct Point3d
    {
        public Point3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0},{1},{2})", X, Y, Z);
        }
    }
}

namespace Teigha.Colors
{
    /// <summary>
    /// Only two methods are kept; the SDK's ColorMethod also has ByLayer, ByBlock and others, which
    /// this stub cannot hold.
    /// </summary>
    public enum ColorMethod
    {
        ByColor,
        ByAci
    }

    public sealed class Color
    {
        readonly ColorMethod method;
        readonly byte red, green, blue;
        readonly short index;

        Color(ColorMethod method, byte red, byte green, byte blue, short index)
        {
            this.method = method;
            this.red = red;
            this.green = green;
            this.blue = blue;
            this.index = index;
        }

        public static Color FromRgb(byte red, byte green, byte blue)
        {
            return new Color(ColorMethod.ByColor, red, green, blue, 0);
        }

        public static Color FromColorIndex(ColorMethod colorMethod, short colorIndex)
        {
            return new Color(colorMethod, 0, 0, 0, colorIndex);
        }

        public override string ToString()
        {
            return method == ColorMethod.ByColor ? "ByColor:" + red + "," + green + "," + blue : method + ":" + index;
        }
    }
}
