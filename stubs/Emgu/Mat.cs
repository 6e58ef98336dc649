// Replacement for Emgu.CV (Mat, Image, Matrix and the array interfaces), handing every operation on to OpenCvSharp4.
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Cv = OpenCvSharp;

namespace Emgu.CV
{
    /// <summary>What CvInvoke reads: the pixels as an OpenCvSharp Mat (a view on them, never a copy).</summary>
    public interface IInputArray { Cv.Mat CvMat { get; } }
    /// <summary>What CvInvoke writes.</summary>
    public interface IOutputArray : IInputArray { }
    /// <summary>What CvInvoke reads and draws on.</summary>
    public interface IInputOutputArray : IOutputArray { }

    /// <summary>An image or matrix held by OpenCV.</summary>
    public class Mat : IInputOutputArray, IDisposable
    {
        public Cv.Mat CvMat { get; }

        Mat(Cv.Mat mat) { CvMat = mat; }

        public Mat() : this(new Cv.Mat()) { }

        /// <summary>A view of the region <paramref name="roi"/> of <paramref name="mat"/> (shares its pixels).</summary>
        public Mat(Mat mat, Rectangle roi) : this(new Cv.Mat(mat.CvMat, new Cv.Rect(roi.X, roi.Y, roi.Width, roi.Height))) { }

        /// <summary>A new zero-filled image.</summary>
        public Mat(Size size, DepthType type, int numberOfChannels)
            : this(new Cv.Mat(size.Height, size.Width, Pixels.Type((int)type, numberOfChannels), Cv.Scalar.All(0))) { }

        public int Rows => CvMat.Rows;
        public int Cols => CvMat.Cols;
        public int Width => CvMat.Cols;
        public int Height => CvMat.Rows;
        public Size Size => new Size(CvMat.Cols, CvMat.Rows);
        public DepthType Depth => (DepthType)CvMat.Depth();

        public void SetTo(MCvScalar value) => CvMat.SetTo(value.ToCv());

        /// <summary>A copy of the pixels as an Image (same channels, converted to <typeparamref name="TDepth"/>).</summary>
        public Image<TColor, TDepth> ToImage<TColor, TDepth>() where TColor : struct, IColor where TDepth : struct
        {
            var image = new Image<TColor, TDepth>(new TDepth[Rows, Cols, new TColor().Dimension]);
            if (CvMat.Channels() != image.CvMat.Channels())
                throw new NotSupportedException("ToImage: the Mat has " + CvMat.Channels() + " channels, the colour type " + image.CvMat.Channels());
            CvMat.ConvertTo(image.CvMat, image.CvMat.Type());
            return image;
        }

        public void Dispose() => CvMat.Dispose();
    }

    /// <summary>An image whose pixels are the array Data[row, column, channel]; Mats made from it share that array.</summary>
    public class Image<TColor, TDepth> : IInputOutputArray, IDisposable where TColor : struct, IColor where TDepth : struct
    {
        readonly Pixels<TDepth[,,]> pixels;

        /// <summary>An image over <paramref name="data"/> (rows, columns, channels), not a copy: writes to the image land in the array.</summary>
        public Image(TDepth[,,] data)
        {
            if (data.GetLength(2) != new TColor().Dimension)
                throw new ArgumentException(typeof(TColor).Name + " has " + new TColor().Dimension + " channels, the array " + data.GetLength(2));
            pixels = new Pixels<TDepth[,,]>(data, data.GetLength(0), data.GetLength(1), data.GetLength(2), Pixels.DepthOf(typeof(TDepth)));
        }

        public TDepth[,,] Data => pixels.Data;
        public Cv.Mat CvMat => pixels.Mat;

        public TColor this[int row, int column]
        {
            get
            {
                TDepth[,,] data = Data;
                double[] v = new double[4];
                for (int c = 0; c < data.GetLength(2); c++) v[c] = Convert.ToDouble(data[row, column, c]);
                TColor color = new TColor();
                color.MCvScalar = new MCvScalar(v[0], v[1], v[2], v[3]);
                return color;
            }
        }

        public void Dispose() => pixels.Dispose();
    }

    /// <summary>A single-channel matrix whose elements are the array Data[row, column].</summary>
    public class Matrix<TDepth> : IInputOutputArray, IDisposable where TDepth : struct
    {
        readonly Pixels<TDepth[,]> pixels;

        public Matrix(int rows, int cols) { pixels = new Pixels<TDepth[,]>(new TDepth[rows, cols], rows, cols, 1, Pixels.DepthOf(typeof(TDepth))); }

        public TDepth[,] Data => pixels.Data;
        public Cv.Mat CvMat => pixels.Mat;

        public void Dispose() => pixels.Dispose();
    }

    /// <summary>Helpers for the array-backed images.</summary>
    static class Pixels
    {
        public static Cv.MatType Type(int depth, int channels) => depth + ((channels - 1) << 3);

        public static int DepthOf(Type t) =>
            t == typeof(byte) ? Cv.MatType.CV_8U : t == typeof(sbyte) ? Cv.MatType.CV_8S : t == typeof(ushort) ? Cv.MatType.CV_16U :
            t == typeof(short) ? Cv.MatType.CV_16S : t == typeof(int) ? Cv.MatType.CV_32S : t == typeof(float) ? Cv.MatType.CV_32F :
            t == typeof(double) ? Cv.MatType.CV_64F : throw new NotSupportedException("pixel depth " + t.Name);
    }

    /// <summary>
    /// A managed array pinned for as long as an OpenCV Mat header points into it. If OpenCV reallocates the Mat
    /// (an output of another size or type), the next read copies the new pixels into a fresh array.
    /// </summary>
    sealed class Pixels<TArray> : IDisposable where TArray : class
    {
        TArray data;
        GCHandle pin;
        Cv.Mat mat;
        readonly int depth;

        public Pixels(TArray array, int rows, int cols, int channels, int depth) { this.depth = depth; Wrap(array, rows, cols, channels); }

        void Wrap(TArray array, int rows, int cols, int channels)
        {
            data = array;
            pin = GCHandle.Alloc(array, GCHandleType.Pinned);
            mat = Cv.Mat.FromPixelData(rows, cols, Pixels.Type(depth, channels), pin.AddrOfPinnedObject());
        }

        public Cv.Mat Mat { get { Sync(); return mat; } }

        public TArray Data { get { Sync(); return data; } }

        void Sync()
        {
            if (mat.Data == pin.AddrOfPinnedObject()) return;
            Cv.Mat moved = mat;
            pin.Free();
            Array fresh = typeof(TArray).GetArrayRank() == 3
                ? Array.CreateInstance(typeof(TArray).GetElementType(), moved.Rows, moved.Cols, moved.Channels())
                : Array.CreateInstance(typeof(TArray).GetElementType(), moved.Rows, moved.Cols * moved.Channels());
            Wrap((TArray)(object)fresh, moved.Rows, moved.Cols, moved.Channels());
            moved.ConvertTo(mat, mat.Type());
            moved.Dispose();
        }

        public void Dispose()
        {
            mat?.Dispose();
            if (pin.IsAllocated) pin.Free();
        }

        ~Pixels() { if (pin.IsAllocated) pin.Free(); }
    }
}
