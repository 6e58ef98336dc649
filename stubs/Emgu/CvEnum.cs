// Replacement for Emgu.CV (the enums in Emgu.CV.CvEnum), handing every operation on to OpenCvSharp4: each value is OpenCvSharp's.
using Cv = OpenCvSharp;

namespace Emgu.CV.CvEnum
{
    public enum BorderType { Reflect101 = (int)Cv.BorderTypes.Reflect101 }

    public enum ColorConversion { Rgb2Hsv = (int)Cv.ColorConversionCodes.RGB2HSV, Hsv2Rgb = (int)Cv.ColorConversionCodes.HSV2RGB }

    public enum RetrType { External = (int)Cv.RetrievalModes.External }

    public enum ChainApproxMethod { ChainApproxSimple = (int)Cv.ContourApproximationModes.ApproxSimple }

    public enum FontFace { HersheySimplex = (int)Cv.HersheyFonts.HersheySimplex, HersheyPlain = (int)Cv.HersheyFonts.HersheyPlain }

    /// <summary>EightConnected is the line type of the drawing calls that pass none.</summary>
    public enum LineType { FourConnected = (int)Cv.LineTypes.Link4, EightConnected = (int)Cv.LineTypes.Link8 }

    /// <summary>OpenCV's element depths (a Mat's Depth; Default lets AddWeighted keep the input's).</summary>
    public enum DepthType { Default = -1, Cv8U = 0, Cv8S = 1, Cv16U = 2, Cv16S = 3, Cv32S = 4, Cv32F = 5, Cv64F = 6 }
}
