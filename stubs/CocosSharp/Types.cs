// Stand-in for CocosSharp: value types (points, sizes, rectangles, colours), enums and math helpers.
using System;

namespace CocosSharp
{
    public struct CCPoint : IEquatable<CCPoint>
    {
        public static readonly CCPoint Zero = new CCPoint(0, 0);
        public static readonly CCPoint AnchorMiddle = new CCPoint(0.5f, 0.5f);
        public static readonly CCPoint AnchorLowerLeft = new CCPoint(0, 0);
        public float X, Y;
        public CCPoint(float x, float y) { X = x; Y = y; }
        public float Length => (float)Math.Sqrt(X * X + Y * Y);
        public CCPoint Normalized { get { var l = Length; return l == 0 ? Zero : new CCPoint(X / l, Y / l); } }
        public static float Distance(CCPoint a, CCPoint b) => (a - b).Length;
        // Rotates v about pivot by angle radians (counter-clockwise).
        public static CCPoint RotateByAngle(CCPoint v, CCPoint pivot, float angle)
        {
            float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle), x = v.X - pivot.X, y = v.Y - pivot.Y;
            return new CCPoint(pivot.X + x * c - y * s, pivot.Y + x * s + y * c);
        }
        // Signed angle in radians from a to b.
        public static float AngleSigned(CCPoint a, CCPoint b)
        {
            var p = a.Normalized; var q = b.Normalized;
            return (float)Math.Atan2(p.X * q.Y - p.Y * q.X, p.X * q.X + p.Y * q.Y);
        }
        public static CCPoint operator +(CCPoint a, CCPoint b) => new CCPoint(a.X + b.X, a.Y + b.Y);
        public static CCPoint operator -(CCPoint a, CCPoint b) => new CCPoint(a.X - b.X, a.Y - b.Y);
        public static CCPoint operator -(CCPoint a) => new CCPoint(-a.X, -a.Y);
        public static CCPoint operator /(CCPoint a, float f) => new CCPoint(a.X / f, a.Y / f);
        public static CCPoint operator *(CCPoint a, float f) => new CCPoint(a.X * f, a.Y * f);
        public static bool operator ==(CCPoint a, CCPoint b) => a.X == b.X && a.Y == b.Y;
        public static bool operator !=(CCPoint a, CCPoint b) => !(a == b);
        public bool Equals(CCPoint o) => this == o;
        public override bool Equals(object o) => o is CCPoint p && this == p;
        public override int GetHashCode() => HashCode.Combine(X, Y);
        public override string ToString() => $"({X}, {Y})";
    }

    public struct CCSize
    {
        public static readonly CCSize Zero = new CCSize(0, 0);
        public float Width, Height;
        public CCSize(float width, float height) { Width = width; Height = height; }
        public CCPoint Center => new CCPoint(Width / 2, Height / 2);
        public override string ToString() => $"{Width} x {Height}";
    }

    public struct CCRect
    {
        public CCPoint Origin;
        public CCSize Size;
        public CCRect(float x, float y, float width, float height) { Origin = new CCPoint(x, y); Size = new CCSize(width, height); }
        public float MinX => Origin.X;
        public float MidX => Origin.X + Size.Width / 2;
        public float MaxX => Origin.X + Size.Width;
        public float MinY => Origin.Y;
        public float MidY => Origin.Y + Size.Height / 2;
        public float MaxY => Origin.Y + Size.Height;
        public CCPoint Center => new CCPoint(MidX, MidY);
        public bool ContainsPoint(CCPoint p) => p.X >= MinX && p.X <= MaxX && p.Y >= MinY && p.Y <= MaxY;
        public bool IntersectsRect(CCRect r) => !(MaxX < r.MinX || r.MaxX < MinX || MaxY < r.MinY || r.MaxY < MinY);
        public override string ToString() => $"[{Origin} {Size}]";
    }

    public struct CCVector2
    {
        public float X, Y;
        public CCVector2(CCPoint p) { X = p.X; Y = p.Y; }
        public static float Distance(CCVector2 a, CCVector2 b) => (float)Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y));
    }

    public struct CCColor3B : IEquatable<CCColor3B>
    {
        public static readonly CCColor3B White = new CCColor3B(255, 255, 255), Black = new CCColor3B(0, 0, 0),
            Red = new CCColor3B(255, 0, 0), Green = new CCColor3B(0, 255, 0), Blue = new CCColor3B(0, 0, 255),
            Yellow = new CCColor3B(255, 255, 0), Magenta = new CCColor3B(255, 0, 255), Orange = new CCColor3B(255, 127, 0),
            DarkGray = new CCColor3B(166, 166, 166);
        public byte R, G, B;
        public CCColor3B(byte r, byte g, byte b) { R = r; G = g; B = b; }
        public static bool operator ==(CCColor3B a, CCColor3B b) => a.R == b.R && a.G == b.G && a.B == b.B;
        public static bool operator !=(CCColor3B a, CCColor3B b) => !(a == b);
        public bool Equals(CCColor3B o) => this == o;
        public override bool Equals(object o) => o is CCColor3B c && this == c;
        public override int GetHashCode() => HashCode.Combine(R, G, B);
        public override string ToString() => $"#{R:X2}{G:X2}{B:X2}";
    }

    public struct CCColor4B
    {
        public static readonly CCColor4B White = new CCColor4B(255, 255, 255, 255), Black = new CCColor4B(0, 0, 0, 255),
            Green = new CCColor4B(0, 255, 0, 255), Yellow = new CCColor4B(255, 255, 0, 255);
        public byte R, G, B, A;
        public CCColor4B(byte r, byte g, byte b, byte a = 255) { R = r; G = g; B = b; A = a; }
        public override string ToString() => $"#{R:X2}{G:X2}{B:X2}{A:X2}";
    }

    public struct CCColor4F
    {
        public float R, G, B, A;
        public CCColor4F(CCColor4B c) { R = c.R / 255f; G = c.G / 255f; B = c.B / 255f; A = c.A / 255f; }
    }

    public struct CCBlendFunc
    {
        public static readonly CCBlendFunc AlphaBlend = new CCBlendFunc(1, 0x0303), NonPremultiplied = new CCBlendFunc(0x0302, 0x0303);
        public int Source, Destination;
        public CCBlendFunc(int source, int destination) { Source = source; Destination = destination; }
    }

    public enum CCTextAlignment { Left, Center, Right }
    public enum CCVerticalTextAlignment { Top, Center, Bottom }
    public enum CCLabelFormat { SpriteFont, BitMapFont, SystemFont }
    public enum CCLineCap { Butt, Round, Square }
    public enum CCProgressTimerType { Radial, Bar }
    public enum CCEmitterMode { Gravity, Radius }

    public static class CCMathHelper
    {
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
    }
}
