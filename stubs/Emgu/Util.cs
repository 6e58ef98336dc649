// Replacement for Emgu.CV (the vectors in Emgu.CV.Util), handing every operation on to OpenCvSharp4.
using System;
using System.Linq;
using Cv = OpenCvSharp;

namespace Emgu.CV.Util
{
    /// <summary>One contour: its points.</summary>
    public class VectorOfPoint
    {
        internal Cv.Point[] Points;

        internal VectorOfPoint(Cv.Point[] points) { Points = points; }

        public int Size => Points.Length;
    }

    /// <summary>A list of contours, as FindContours fills it.</summary>
    public class VectorOfVectorOfPoint : IDisposable
    {
        internal VectorOfPoint[] Contours = new VectorOfPoint[0];

        public VectorOfVectorOfPoint() { }

        internal void Set(Cv.Point[][] contours) { Contours = contours.Select(c => new VectorOfPoint(c)).ToArray(); }

        public int Size => Contours.Length;

        public VectorOfPoint this[int index] => Contours[index];

        public void Dispose() { Contours = new VectorOfPoint[0]; }
    }

    /// <summary>A list of single-channel Mats (Merge's planes). Disposing it leaves the Mats alone.</summary>
    public class VectorOfMat : IDisposable
    {
        internal Mat[] Mats;

        public VectorOfMat(params Mat[] mats) { Mats = mats; }

        public void Dispose() { Mats = new Mat[0]; }
    }
}
