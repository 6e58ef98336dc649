// Replacement for Emgu.CV (CvInvoke), handing every operation on to OpenCvSharp4's Cv2.
using System;
using System.Drawing;
using System.Linq;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Emgu.CV.Util;
using Cv = OpenCvSharp;

namespace Emgu.CV
{
    /// <summary>The OpenCV functions the app calls.</summary>
    public static class CvInvoke
    {
        static Cv.Point P(Point p) => new Cv.Point(p.X, p.Y);

        public static void GaussianBlur(IInputArray src, IOutputArray dst, Size ksize, double sigmaX, double sigmaY = 0, BorderType borderType = BorderType.Reflect101)
            => Cv.Cv2.GaussianBlur(src.CvMat, dst.CvMat, new Cv.Size(ksize.Width, ksize.Height), sigmaX, sigmaY, (Cv.BorderTypes)borderType);

        public static void CvtColor(IInputArray src, IOutputArray dst, ColorConversion code, int dstCn = 0)
            => Cv.Cv2.CvtColor(src.CvMat, dst.CvMat, (Cv.ColorConversionCodes)code, dstCn);

        /// <summary>Fills <paramref name="contours"/> with the outlines of the non-zero regions. The app passes no hierarchy (null).</summary>
        public static void FindContours(IInputOutputArray image, VectorOfVectorOfPoint contours, IOutputArray hierarchy, RetrType mode, ChainApproxMethod method, Point offset = default)
        {
            if (hierarchy != null)
                throw new NotSupportedException("FindContours: only a null hierarchy is supported");
            Cv.Cv2.FindContours(image.CvMat, out Cv.Point[][] found, out _, (Cv.RetrievalModes)mode, (Cv.ContourApproximationModes)method, P(offset));
            contours.Set(found);
        }

        /// <summary>
        /// This method and ContourArea below accept only a VectorOfPoint, whereas Emgu's versions
        /// take any input array of points.
        /// </summary>
        public static RotatedRect MinAreaRect(VectorOfPoint points) => new RotatedRect(Cv.Cv2.MinAreaRect(points.Points));

        public static double ContourArea(VectorOfPoint contour, bool oriented = false) => Cv.Cv2.ContourArea(contour.Points, oriented);

        /// <summary>dst = 255 where every channel of src lies within [lower, upper], else 0. Bounds of one row with a value per channel apply to every pixel.</summary>
        public static void InRange(IInputArray src, IInputArray lower, IInputArray upper, IOutputArray dst)
            => Cv.Cv2.InRange(src.CvMat, lower.CvMat, upper.CvMat, dst.CvMat);

        public static void Merge(VectorOfMat mv, IOutputArray dst)
            => Cv.Cv2.Merge(mv.Mats.Select(m => m.CvMat).ToArray(), dst.CvMat);

        public static void AddWeighted(IInputArray src1, double alpha, IInputArray src2, double beta, double gamma, IOutputArray dst, DepthType dtype = DepthType.Default)
            => Cv.Cv2.AddWeighted(src1.CvMat, alpha, src2.CvMat, beta, gamma, dst.CvMat, (int)dtype);

        public static void Circle(IInputOutputArray img, Point center, int radius, MCvScalar color, int thickness = 1, LineType lineType = LineType.EightConnected, int shift = 0)
            => Cv.Cv2.Circle(img.CvMat, P(center), radius, color.ToCv(), thickness, (Cv.LineTypes)lineType, shift);

        public static void Line(IInputOutputArray img, Point pt1, Point pt2, MCvScalar color, int thickness = 1, LineType lineType = LineType.EightConnected, int shift = 0)
            => Cv.Cv2.Line(img.CvMat, P(pt1), P(pt2), color.ToCv(), thickness, (Cv.LineTypes)lineType, shift);

        public static void Rectangle(IInputOutputArray img, Rectangle rect, MCvScalar color, int thickness = 1, LineType lineType = LineType.EightConnected, int shift = 0)
            => Cv.Cv2.Rectangle(img.CvMat, new Cv.Rect(rect.X, rect.Y, rect.Width, rect.Height), color.ToCv(), thickness, (Cv.LineTypes)lineType, shift);

        public static void PutText(IInputOutputArray img, string text, Point org, FontFace fontFace, double fontScale, MCvScalar color, int thickness = 1, LineType lineType = LineType.EightConnected, bool bottomLeftOrigin = false)
            => Cv.Cv2.PutText(img.CvMat, text, P(org), (Cv.HersheyFonts)fontFace, fontScale, color.ToCv(), thickness, (Cv.LineTypes)lineType, bottomLeftOrigin);
    }
}
