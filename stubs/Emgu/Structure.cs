// Replacement for Emgu.CV (the structures in Emgu.CV.Structure), handing every operation on to OpenCvSharp4.
using System;
using System.Drawing;

namespace Emgu.CV.Structure
{
    /// <summary>Up to four channel values (a colour as OpenCV draws it; B, G, R order on BGR images).</summary>
    public struct MCvScalar
    {
        public double V0, V1, V2, V3;

        public MCvScalar(double v0, double v1 = 0, double v2 = 0, double v3 = 0) { V0 = v0; V1 = v1; V2 = v2; V3 = v3; }

        internal OpenCvSharp.Scalar ToCv() => new OpenCvSharp.Scalar(V0, V1, V2, V3);
    }

    /// <summary>A pixel colour of an Image: its number of channels and their values.</summary>
    public interface IColor
    {
        int Dimension { get; }
        MCvScalar MCvScalar { get; set; }
    }

    /// <summary>HSV pixel, OpenCV's 8-bit ranges: hue 0-179, saturation and value 0-255.</summary>
    public struct Hsv : IColor
    {
        public Hsv(double hue, double satuation, double value) { Hue = hue; Satuation = satuation; Value = value; }

        public double Hue { get; set; }
        public double Satuation { get; set; }
        public double Value { get; set; }

        public int Dimension => 3;
        public MCvScalar MCvScalar
        {
            get => new MCvScalar(Hue, Satuation, Value);
            set { Hue = value.V0; Satuation = value.V1; Value = value.V2; }
        }
    }

    /// <summary>RGB pixel (red first).</summary>
    public struct Rgb : IColor
    {
        MCvScalar channels;

        public int Dimension => 3;
        public MCvScalar MCvScalar { get => channels; set => channels = value; }
    }

    /// <summary>A rotated rectangle: centre, size and angle in degrees, as OpenCV's minAreaRect gives it. Mutable fields; usable as a dictionary key.</summary>
    public struct RotatedRect : IEquatable<RotatedRect>
    {
        public PointF Center;
        public SizeF Size;
        public float Angle;

        public RotatedRect(PointF center, SizeF size, float angle) { Center = center; Size = size; Angle = angle; }

        internal RotatedRect(OpenCvSharp.RotatedRect r) : this(new PointF(r.Center.X, r.Center.Y), new SizeF(r.Size.Width, r.Size.Height), r.Angle) { }

        /// <summary>The four corners, in OpenCV's order.</summary>
        public PointF[] GetVertices()
        {
            OpenCvSharp.Point2f[] corners = new OpenCvSharp.RotatedRect(new OpenCvSharp.Point2f(Center.X, Center.Y), new OpenCvSharp.Size2f(Size.Width, Size.Height), Angle).Points();
            return Array.ConvertAll(corners, p => new PointF(p.X, p.Y));
        }

        public bool Equals(RotatedRect other) => Center == other.Center && Size == other.Size && Angle == other.Angle;
        public override bool Equals(object obj) => obj is RotatedRect other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(Center, Size, Angle);
    }
}
