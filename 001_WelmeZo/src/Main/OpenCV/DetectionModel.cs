using System;
using System.Collections.Generic;
using Emgu.CV;
using System.Drawing;
using System.Linq;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Emgu.CV.Util;

namespace WelmeZo
{
    public class DetectionModel
    {

        // Here is where all the guts for the tablet only mode are stored
        const float legacyDivider = 86f;

        Player player;

        /// <summary>
        /// ROI where the algo will search for the bumpers.
        /// using a wide ROI will mean that a false detection is possible, and computations are more expensive.
        /// using a narrow ROI will mean that partial detections will persist.
        /// </summary>
        System.Drawing.Rectangle DefaultROI;
        /// <summary>
        /// A width of 0 means there is no tracking ROI, so DetectBumpers uses DefaultROI.
        /// </summary>
        System.Drawing.Rectangle nextRoi;

        /// <summary>
        /// The smalled the gain, the smaller the ROI will be.
        /// </summary>
        const float widthScale = 0.85f;
        /// <summary>
        /// Margins as fractions of the bumper distance: widthScale on each side, heightScale above
        /// and below.
        /// </summary>
        const float heightScale = 0.6f;

        /// <summary>
        /// the camera image doesn't always have the same aspect ratio as the screen, so some cropping is
        /// necessary. This rectangle tells which portion of the image is the one we're interested in.
        /// If the aspect ratios are the same, this rectangle will be equal to the entire camera frame
        /// </summary>
        public Rectangle CameraCrop;


        /// <summary>
        /// During calibration mode, points detected when the player requests for a color calibration are
        /// stored here for future computation. The range of the buffer
        /// decides which colors will be ok or not.
        /// </summary>
        List<Hsv> CalibrationPoints;

        /// <summary>
        /// These store the bumpers points, so that the controller will know where to draw the indicator
        /// </summary>
        Point leftBumper;
        /// <summary>
        /// (0,0) means nothing was detected. Both are reset by every GetDronePosition call.
        /// </summary>
        Point rightBumper;

        /// <summary>
        /// if longer than this, the drone may be lost.
        /// </summary>
        int longestTimeSinceCleanPassMilis;

        /// <summary>
        /// Mat that'll be set to the camera frames
        /// </summary>
        Mat input, frame;

        public bool FrameChanged { get; set; }

        /// <summary>
        /// Stores the last result of GetDronePosition, so the drone will be controlled accordingly.
        /// This result is used if the detection is lost.
        /// </summary>
        public CVOut LastDronePosition { get; private set; }

        #region Errs

        /// <summary>
        /// These vars accumulate how well each bumper color is detected, so the more
        /// probable bumper color can be guessed.
        /// </summary>
        float RedErrs = 0, GreenErrs = 0;

        /// <summary>
        /// This defines the threshold as explained above.
        /// </summary>
        int ErrThreshold = 120;
        #endregion

        #region PIDControllers

        /// <summary>
        /// Only takes effect while GlobalVariables.EnableDroneControl is on.
        /// </summary>
        public bool AdjustYaw { get; set; }
        /// <summary>
        /// This PID controller is used to correct the drone roll, and account for cases where
        /// the drone rotates, so it sees an angle.
        /// </summary>
        public static PidController PidRoll { get; private set; }

        /// <summary>
        /// This PID controller is used to correct the drone pitch, and account for cases where 
        /// the drone rotates, so it sees an angle.
        /// </summary>
        public static PidController PidPitch { get; private set; }
        #endregion

        #region fps
        float fpsSum = 0;
        int fpsCount = 0;
        TimeSpan time;
        #endregion

        /// <summary>
        /// Use this method to detect if the bumpers are in the image, and where are each.
        /// if recognized returns 3 rectangles, one for each bumper, and one holding the
        /// detection error in its angle.
        /// If something is not as expected, this will return null
        /// </summary>
        /// <param name="srcImg"></param>
        /// <returns>
        /// 3 rects, left bumper, right bumper, error
        /// This will return null when the frame is not as expected </returns>
        protected List<RotatedRect> DetectBumpers(ref Mat srcImg, bool debugDraw=true, float deltaTabletYaw = 0, float deltaTabletRoll = 0)
        {
            // Reset first so every early return leaves no yaw correction. A nonzero step is only
            // set further down, after a pair has passed all the gates.
            GlobalVariables.yawAdjustmentStep = 0;
            if (srcImg.Rows == 0)
            {
                // this should never happen
                nextRoi = new System.Drawing.Rectangle(0, 0, 0, 0);
                return null;
            }

            System.Drawing.Rectangle RoiOffset;
            // A non-empty nextRoi means the previous frame tracked the bumpers, so it is shifted
            // by the tablet's rotation since then. Yaw moves it by the rotation's share of the
            // horizontal field of view: 3 out of 60 on 640 columns moves it 32 pixels. The roll
            // direction flips with orientation.
            if (nextRoi.Width > 0)
            {
                RoiOffset = nextRoi;

                RoiOffset.X += (int)(deltaTabletYaw / GlobalVariables.CameraHorizontalFieldOfView * srcImg.Cols);
                if ((int)GlobalVariables.Orientation == 0)
                    RoiOffset.Y -= (int)(deltaTabletRoll / GlobalVariables.CameraVerticalFieldOfView * srcImg.Rows);
                else
                    RoiOffset.Y += (int)(deltaTabletRoll / GlobalVariables.CameraVerticalFieldOfView * srcImg.Rows);
            }
            else
            {
                RoiOffset = DefaultROI;
            }

            // Header over the RoiOffset region of srcImg. OpenCV requires that region to lie
            // inside the image.
            input = new Mat(srcImg, RoiOffset);

            // Cleared before any later early return, so a frame rejected past this point makes the
            // next frame search DefaultROI again. Only the recent-detection block near the end
            // sets it again.
            nextRoi = new System.Drawing.Rectangle(0, 0, 0, 0);

            // A 3×3 blur before thresholding smooths pixel noise that would otherwise split
            // contours or add new ones.
            CvInvoke.GaussianBlur(input, frame, new System.Drawing.Size(3, 3), 2, 2, BorderType.Reflect101);
            
            // Treats the input as RGB. 8-bit hue comes out as 0..179, the same range GetRanges
            // clamps to.
            CvInvoke.CvtColor(frame, frame, Emgu.CV.CvEnum.ColorConversion.Rgb2Hsv);
            Mat hsv = GetThresholdHSV(frame);
            Image<Hsv, byte> origHSV = frame.ToImage<Hsv, byte>();

            //was the object found in the image?
            if (hsv.Width == 0 || hsv.Height == 0)
                return null;

            // counter debugged
            int skippedSizes = 0, skippedRatios = 0, skippedAll = 0, numContours = 0;

            // so all the MinAreaRects are dictionaried with their roundness
            Dictionary<RotatedRect, float> minAreaRects = new Dictionary<RotatedRect, float>();

            // Also, the average HSVs.
            Dictionary<RotatedRect, Hsv> hsvs = new Dictionary<RotatedRect, Hsv>();

            // Device pitch in degrees, signed by orientation, is added to every rect angle so the
            // ±20 angle gate below accounts for device tilt. Example: 0.1 rad gives 5.73.
            double negOrPos = (int)GlobalVariables.Orientation == 0 ? -1 : 1;
            negOrPos *= GlobalVariables.pitch * 180 / Math.PI;



            using (VectorOfVectorOfPoint contours = new VectorOfVectorOfPoint())
            {
                CvInvoke.FindContours(hsv, contours, null, RetrType.External, Emgu.CV.CvEnum.ChainApproxMethod.ChainApproxSimple);
                numContours = contours.Size;

                // More than 31 external contours is treated as color noise. The whole frame is
                // rejected and HSVNoiseDetected is raised.
                if (contours.Size > 31)
                {
                    GlobalVariables.HSVNoiseDetected = true;
                    origHSV.Dispose();
                    hsv.Dispose();
                    return null;
                }
                else
                    GlobalVariables.PerfectDetection = contours.Size == 2;

                GlobalVariables.HSVNoiseDetected = false;


                for (int i = 0; i < contours.Size; i++)
                {
                    if (contours[i].Size <= 4)
                    {
                        skippedAll++;
                        continue;
                    }

                    RotatedRect currRect = CvInvoke.MinAreaRect(contours[i]);

                    // Normalize so Width is the long side. Turning the angle by 90 keeps it
                    // describing the same rectangle.
                    if (currRect.Size.Width < currRect.Size.Height)
                    {
                        currRect.Angle += 90;
                        float tempSize = currRect.Size.Width;
                        currRect.Size.Width = currRect.Size.Height;
                        currRect.Size.Height = tempSize;
                    }

                    currRect.Angle += (float)negOrPos;

                    // Size as a fraction of the full image (not the ROI), times the field of view.
                    // Example: 40 px on 640 columns with a field of view of 60 gives 3.75. The
                    // gates then require at least 0.23 wide and 0.1 high, with width/height
                    // between 0.8 and 9.
                    float ratioX = GlobalVariables.CameraHorizontalFieldOfView / srcImg.Width * currRect.Size.Width;
                    float ratioY = GlobalVariables.CameraVerticalFieldOfView / srcImg.Height * currRect.Size.Height;

                    if (ratioX < .23)
                    {
                        skippedSizes++;
                        continue;
                    }
                    if (ratioY < .1)
                    {
                        skippedSizes++;
                        continue;
                    }
                    if (ratioX / ratioY < .8)
                    {
                        skippedRatios++;
                        continue;
                    }
                    if (ratioX / ratioY > 9f)
                    {
                        skippedRatios++;
                        continue;
                    }

                    // Contour area over rect area is 1 for a filled rectangle and smaller for
                    // irregular blobs. GetErrFunction wants the two values to sum near 1.25.
                    float legalize = currRect.Size.Width * currRect.Size.Height;
                    double roundness = CvInvoke.ContourArea(contours[i]) / legalize;
                    // Dictionary.Add throws if two contours produce an identical RotatedRect key.
                    minAreaRects.Add(currRect, (float)roundness);
                    // The indexer is [row, column], so Y comes first.
                    hsvs.Add(currRect, origHSV[(int)currRect.Center.Y, (int)currRect.Center.X]);
                }
            }

            RotatedRect minErrRight = new RotatedRect();
            RotatedRect minErrLeft = new RotatedRect();

            // NOTICE: EVERY COMPARISON IN GetErrFunction IS (Right,Left) !!!
            float minErr = float.PositiveInfinity;
            // Every ordered pair is tried, including a rect with itself, so at most 31×31 calls.
            // GetErrFunction rejects self pairs (distance 0) and pairs whose right rect lies left
            // of the left one.
            foreach (var Right in minAreaRects.Keys)
            {

                foreach (var Left in minAreaRects.Keys)
                {
                    float thisErr = GetErrFunction(Right, Left, minAreaRects, hsvs);

                    if (thisErr < minErr)
                    {
                        minErrRight = Right;
                        minErrLeft = Left;
                        minErr = thisErr;
                    }
                }
            }

            // Infinity survives only when no pair passed GetErrFunction.
            if (float.IsPositiveInfinity(minErr))
            {
                if(debugDraw)
                {
                    CvInvoke.Circle(srcImg, new System.Drawing.Point(srcImg.Cols / 2, srcImg.Rows / 2), srcImg.Rows / 2, new MCvScalar(255, 0, 0), 4);
                    string text = string.Format("sizes:{0},  ratios:{1}, All:{2}", skippedSizes, skippedRatios, numContours);
                    CvInvoke.PutText(srcImg, text, new System.Drawing.Point(30, 90), FontFace.HersheySimplex, 1, new MCvScalar(125, 0, 255));
                }

                // if nothing found, dispose stuff
                origHSV.Dispose();
                hsv.Dispose();
                return null;
            }

            // Sampled before the ROI offset is added below, because origHSV is in ROI coordinates.
            // Each accepted frame adds two samples, one per bumper.
            if ((player.CalibrationSamplesTillEnough > 0) && (CalibrationPoints != null))
            {
                CalibrationPoints.Add(origHSV[(int)minErrRight.Center.Y, (int)minErrRight.Center.X]);
                CalibrationPoints.Add(origHSV[(int)minErrLeft.Center.Y, (int)minErrLeft.Center.X]);
            }

            // From here on the centers are in full srcImg coordinates. Everything above works in
            // ROI coordinates.
            minErrRight.Center.X += RoiOffset.X;
            minErrRight.Center.Y += RoiOffset.Y;
            minErrLeft.Center.X += RoiOffset.Location.X;
            minErrLeft.Center.Y += RoiOffset.Location.Y;

            List<RotatedRect> boundingBoxList = new List<RotatedRect>(2);
            boundingBoxList.Add(minErrLeft);
            boundingBoxList.Add(minErrRight);

            // last element of the list is the err
            RotatedRect err = new RotatedRect(new PointF(), new SizeF(), minErr);
            boundingBoxList.Add(err);

            if(debugDraw)
            {
                // drawing the squares
                for (int i = 0; i < 4; i++)
                {
                    CvInvoke.Line(srcImg, new System.Drawing.Point((int)minErrRight.GetVertices()[i].X, (int)minErrRight.GetVertices()[i].Y), new System.Drawing.Point((int)minErrRight.GetVertices()[(i + 1) % 4].X, (int)minErrRight.GetVertices()[(i + 1) % 4].Y), new MCvScalar(0, 255, 255), 2);
                    CvInvoke.Line(srcImg, new System.Drawing.Point((int)minErrLeft.GetVertices()[i].X, (int)minErrLeft.GetVertices()[i].Y), new System.Drawing.Point((int)minErrLeft.GetVertices()[(i + 1) % 4].X, (int)minErrLeft.GetVertices()[(i + 1) % 4].Y), new MCvScalar(0, 255, 255), 2);
                }

                // drawing two orange lines extending from the edge as an ancor
                System.Drawing.PointF target = minErrLeft.Center;
                target.X += (float)(Math.Cos(((minErrLeft).Angle) * Math.PI / 180) * ((minErrLeft).Size.Width));
                target.Y += (float)(Math.Sin(((minErrLeft).Angle) * Math.PI / 180) * ((minErrLeft).Size.Width));
                CvInvoke.Line(srcImg, ToPoint(minErrLeft.Center), ToPoint(target), new Emgu.CV.Structure.MCvScalar(175, 116, 145), 1);
                target = minErrRight.Center;
                target.X += (float)(Math.Cos(((minErrRight).Angle) * Math.PI / 180) * ((minErrRight).Size.Width));
                target.Y += (float)(Math.Sin(((minErrRight).Angle) * Math.PI / 180) * ((minErrRight).Size.Width));
                CvInvoke.Line(srcImg, ToPoint(minErrRight.Center), ToPoint(target), new Emgu.CV.Structure.MCvScalar(175, 116, 145), 1);

                // square with surrendering ROI
                CvInvoke.Rectangle(srcImg, RoiOffset, new MCvScalar(100, 100, 100), 3);
            }

            // Tilt gate in degrees, applied after pitch compensation.
            if (minErrLeft.Angle < -20 || minErrRight.Angle > 20)
            {
                if (debugDraw)
                    CvInvoke.Circle(srcImg, new System.Drawing.Point(srcImg.Cols / 2, srcImg.Rows / 2), srcImg.Rows / 2, new MCvScalar(0, 0, 255), 4);

                //dispose stuff
                origHSV.Dispose();
                hsv.Dispose();
                return null;
            }

            // Pairs scoring over 1 are not trusted. GetDronePosition uses the same cut.
            if (minErr > 1)
            {
                if (debugDraw)
                    CvInvoke.Circle(srcImg, new System.Drawing.Point(srcImg.Cols / 2, srcImg.Rows / 2), srcImg.Rows / 2, new MCvScalar(0, 255, 0), 4);

                //dispose stuff
                origHSV.Dispose();
                hsv.Dispose();
                return null;
            }


            float bumperDistance_PX = EuclidDist(minErrRight.Center, minErrLeft.Center);


            // only update the ROI while the drone was detected recently
            if ((DateTime.Now - GlobalVariables.lastTimeDroneDetected).TotalMilliseconds < longestTimeSinceCleanPassMilis)
            {
                if (GlobalVariables.EnableDroneControl && AdjustYaw)
                {
                    // Left more than 10% wider gives +0.005, right more than 10% wider gives
                    // -0.005, and anything within 10% gives no step.
                    if (minErrLeft.Size.Width > 1.1 * minErrRight.Size.Width)
                        GlobalVariables.yawAdjustmentStep = 0.005f;
                    else if (minErrRight.Size.Width > 1.1 * minErrLeft.Size.Width)
                        GlobalVariables.yawAdjustmentStep = -0.005f;
                    else
                        GlobalVariables.yawAdjustmentStep = 0;
                }
                else
                {
                    GlobalVariables.yawAdjustmentStep = 0f;
                }

                // Example: with centers (200,100) and (300,110), d ≈ 100.5. X = 200-85 = 115 and
                // Width = 100+170 = 270, so the box spans 115..385, which is 0.85·d on each side.
                // Y = 40 and Height = 130, which is 0.6·d above and below.
                nextRoi.X = (int)minErrLeft.Center.X;
                nextRoi.Width = (int)minErrRight.Center.X - nextRoi.X;
                nextRoi.Y = (int)Math.Min(minErrRight.Center.Y, minErrLeft.Center.Y);
                nextRoi.Height = (int)Math.Max(minErrRight.Center.Y, minErrLeft.Center.Y) - nextRoi.Y;
                nextRoi.X -= (int)(widthScale*bumperDistance_PX);
                nextRoi.Y -= (int)(heightScale * bumperDistance_PX);
                nextRoi.Width += (int)(1.7f * bumperDistance_PX);
                nextRoi.Height += (int)(1.2f * bumperDistance_PX);

                nextRoi.X = Math.Max(nextRoi.X, 0);
                nextRoi.Y = Math.Max(nextRoi.Y, 0);
                nextRoi.Width = Math.Min(nextRoi.Width, srcImg.Width - nextRoi.X);
                nextRoi.Height = Math.Min(nextRoi.Height, srcImg.Height -  nextRoi.Y);
            }


            //dispose stuff
            origHSV.Dispose();
            hsv.Dispose();

            minAreaRects.Clear();
            minAreaRects = null;
            hsvs.Clear();
            hsvs = null;

            return boundingBoxList;
        }




        /// <summary>
        /// This method is used to dynamically set the size of detection 
        /// frames based on the size and resolution of the current device's
        /// screen.
        /// 
        /// If the aspect ratio isn't the same in the camera and the screen this method
        /// returns the part of the frame we're interested in, and adjusts FoV and Resolution
        /// accordignly.
        /// 
        /// </summary>
        protected Rectangle GetCameraCrop()
        {
            // can be either width or height of the screen. set by the camera, since it depends
            // on the rotation variables
            float aspectRatioScreen;

            float aspectRatioCropped = (float)GlobalVariables.CameraResolution.Width / (float)GlobalVariables.CameraResolution.Height;
            aspectRatioScreen = (float)GlobalVariables.CurrentWidth / (float)GlobalVariables.CurrentHeight;

            // show more of the frame on the x
            if (aspectRatioScreen < aspectRatioCropped + 0.001)
            {
                // xFrameHalfSize / screenHalfWidth == yFrameHalfSize / screenHalfHeight
                int newXsize = (int)(GlobalVariables.CameraResolution.Width * (aspectRatioScreen / aspectRatioCropped));

                int xOffset = (GlobalVariables.CameraResolution.Width - newXsize) / 2;

                CameraCrop = new Rectangle(xOffset, 0, newXsize, GlobalVariables.CameraResolution.Height);

                // Scales the global field of view in place, so each call scales it again.
                GlobalVariables.CameraHorizontalFieldOfView *= newXsize / (float)GlobalVariables.CameraResolution.Width;

                GlobalVariables.CroppedCameraResolution = CameraCrop.Size;
            }
            // show more of the frame on the y
            else if (aspectRatioScreen + 0.001 > aspectRatioCropped)
            {
                int newYsize = (int)(GlobalVariables.CameraResolution.Height * (aspectRatioCropped / aspectRatioScreen));

                int yOffset = (GlobalVariables.CameraResolution.Height - newYsize) / 2;

                CameraCrop = new Rectangle(0, yOffset, GlobalVariables.CameraResolution.Width, newYsize);

                GlobalVariables.CameraVerticalFieldOfView *= newYsize / (float)GlobalVariables.CameraResolution.Height;

                GlobalVariables.CroppedCameraResolution = CameraCrop.Size;
            }
            else
            {
                CameraCrop = new Rectangle(0, 0, GlobalVariables.CameraResolution.Width, GlobalVariables.CameraResolution.Height);
            }

            return CameraCrop;
        }

        /// <summary>
        /// Lower is better, and infinity means the pair is impossible. The terms are tilt, spacing
        /// in bumper widths, hue difference and roundness.
        /// </summary>
        private float GetErrFunction(RotatedRect rRight, RotatedRect rLeft, Dictionary<RotatedRect, float> roundnesDict, Dictionary<RotatedRect, Hsv> hsvDict)
        {
            // first, the right detection has to be to the right of the left detection
            if (rRight.Center.X < rLeft.Center.X)
                return float.PositiveInfinity;


            float err = 0;

            // I'm using the old image system where Beta represents Y and Gamma represents X. This is to
            // keep most of the comments accurate and understandable.

            // these values are the angles from the left to the right detection
            // only y Because I need it for other stuff.
            float beta = ((float)Math.Atan2(-rRight.Center.Y + rLeft.Center.Y, rRight.Center.X - rLeft.Center.X));
            if ((int)GlobalVariables.Orientation == 0)
                beta += (float)GlobalVariables.pitch;
            else
                beta -= (float)GlobalVariables.pitch;


            // Notice that the detections are in rWhatever. all of them! so that
            // the right detection also has an angle of its own.

            // The y of the right detection should be close to the y of the left detection
            if (beta < -0.5)
                return float.PositiveInfinity;
            if (beta > 0.5)
                return float.PositiveInfinity;



            // 2 per radian, so 0.1 rad adds 0.2.
            err += Math.Abs(beta) * 2;


            // with the right -> left direction in mind, calculate the distance between
            // the two bumpers.
            float distance = EuclidDist(rRight.Center, rLeft.Center);

            // The distance between the bumpers compared to the width of each bumper.
            float Right_VS_Width = distance / rRight.Size.Width;
            float Left_VS_Width = distance / rLeft.Size.Width;

            // maximal distance between the two bumpers is 4*W (+0.05 for false detections that would make the color
            // conversion spin forever).
            if (Right_VS_Width > 4)
                err += (Right_VS_Width - 4f) * 0.05f;
            if (Left_VS_Width > 4)
                err += (Left_VS_Width - 4f) * 0.05f;

            // We want as few false positives as we can, so the bumpers proportions are also
            // important to detect if there's noise. If detection is not good, move on to the next rects.
            if (distance / rRight.Size.Width < 2)
                return float.PositiveInfinity;
            if (distance / rLeft.Size.Width < 2)
                return float.PositiveInfinity;

            // The ideal sum is 5.3, for example both at 2.65, with 0.05 per unit away from it.
            err += Math.Abs(Right_VS_Width + Left_VS_Width - 5.3f) * 0.05f;



            // Later I also dictionaried the hsv with the Rectangles, so more guff!
            // Put simply, the difference between the hues should be minimal, and the sum of both
            // bumpers roundness should be close to 1.25.
            err += (float)Math.Abs(hsvDict[rLeft].Hue - hsvDict[rRight].Hue) / 20;
            err += (float)Math.Abs((roundnesDict[rLeft] + roundnesDict[rRight]) - 1.25) * .7f;

            // Side effect: this runs for every candidate pair, so any pair scoring under 0.8
            // refreshes the detection time, not only the pair finally chosen. DetectBumpers reads
            // this time later in the same frame to decide whether to keep a tracking ROI.
            if (err < 0.8f)
                GlobalVariables.lastTimeDroneDetected = DateTime.Now;

            return err;
        }

        public static Point ToPoint(PointF pointF)
        {
            return new System.Drawing.Point((int)pointF.X, (int)pointF.Y);
        }

        private float EuclidDist(PointF p1, PointF p2)
        {
            float dist = ((p1.X - p2.X) * (p1.X - p2.X) + (p1.Y - p2.Y) * (p1.Y - p2.Y));

            return (float)Math.Sqrt(dist);
        }

        /// <summary>
        /// The main method, it calls DetectBumpers and
        /// then calculates the position of the drone for every frame.
        /// </summary>
        /// <param name="srcImg"></param>
        /// <returns>
        /// CVOut struct, for SX, SY, SZ, RX, RY and RZ
        /// </returns>
        public CVOut GetDronePosition(ref Mat srcImg, float deltaTabletYaw = 0, float deltaTabletRoll = 0)
        {

            // reset detection indicator
            leftBumper = new Point();
            rightBumper = new Point();

            CVOut vals = new CVOut();

            List<RotatedRect> rects = DetectBumpers(ref srcImg, player.EnableDebugDraw, deltaTabletYaw, deltaTabletRoll);
            
            Size resolution = GlobalVariables.CroppedCameraResolution;

            // DetectBumpers returns either null or exactly three entries, so index 2 (the error)
            // exists whenever rects is not null. The 1.0 cut matches the minErr > 1 rejection
            // there.
            if (rects == null || rects.Count < 2 || rects.ElementAt(2).Angle > 1.0f)
            {
                // Here we use that LastDronePosition holds the last known position of the drone, relative to itself.
                // if the drone moves, move this to fit.
                if (float.IsNaN(LastDronePosition.Error) || float.IsPositiveInfinity(LastDronePosition.Error))
                {
                    vals.Error = Single.PositiveInfinity;
                    return vals;
                }
                vals.SX = LastDronePosition.SX;
                vals.SY = LastDronePosition.SY;
                vals.SZ = LastDronePosition.SZ;
                vals.RZ = LastDronePosition.RZ;

                // Dead reckoning: rotation in radians over the field of view in radians gives a
                // fraction of the view, doubled because SX and SY span -1..1. Example: 0.05 rad
                // with a 60° view gives 0.0477·2 ≈ 0.095.
                float yawDeg = (float)(deltaTabletYaw / (GlobalVariables.CameraHorizontalFieldOfView * Math.PI / 180)) * 2;
                float rollDeg;

                if ((int)GlobalVariables.Orientation == 0)
                    rollDeg = -(float)(deltaTabletRoll / (GlobalVariables.CameraVerticalFieldOfView * Math.PI / 180)) * 2;
                else
                    rollDeg = (float)(deltaTabletRoll / (GlobalVariables.CameraVerticalFieldOfView * Math.PI / 180)) * 2;

                //The heading needs to be in the opposite direction of the device's yaw, to maintain bumpers-based coordinates while the tablet rotates.
                vals.SX += (float)(Math.Sin(GlobalVariables.pitch) * rollDeg + Math.Cos(GlobalVariables.pitch) * yawDeg);
                vals.SY += (float)(Math.Cos(GlobalVariables.pitch) * rollDeg + Math.Sin(GlobalVariables.pitch) * yawDeg);

                // NaN marks RX and RY as not measured, and Error 9 marks an extrapolated estimate.
                // LastDronePosition is not updated on this path, so each fallback extrapolates
                // from the last real detection.
                vals.RX = Single.NaN;
                vals.RY = Single.NaN;
                vals.Error = 9;

                return vals;
            }

            // Index 0 is the rect DetectBumpers stored as minErrLeft, and index 1 is the one
            // stored as minErrRight.
            RotatedRect rRight = rects.ElementAt(0);
            RotatedRect rLeft = rects.ElementAt(1);

            leftBumper = ToPoint(rRight.Center);
            rightBumper = ToPoint(rLeft.Center);

            float err = rects.ElementAt(2).Angle;

            // (*) remember that Beta is X and Gamma is Y (old version), so that the comments are accurate

            // find the angle of the sight axis towards the central axis
            // both x and y are in -width/2 to width/2 for now
            Point leftPoint = ToPoint(rRight.Center);
            Point rightPoint = ToPoint(rLeft.Center);


            // neat. calculates the offset of the point, still in -w/2 to w/2
            PointF bumpersCenter = new System.Drawing.PointF((leftPoint.X + rightPoint.X) / 2, (leftPoint.Y + rightPoint.Y) / 2);

            // translate so the CENTER of the center line is (0,0) still in pixels to ease the angle calculation
            bumpersCenter.X -= resolution.Width / 2;
            bumpersCenter.Y -= resolution.Height / 2;


            // find x distance between the bumpers, in the regular 3 dimentions
            double bumperDistance_PX = Math.Pow(leftPoint.X - rightPoint.X, 2) + (float)Math.Pow(leftPoint.Y - rightPoint.Y, 2);
            bumperDistance_PX = (float)Math.Sqrt(bumperDistance_PX);
            

            // 12cm is the distance between the bumpers. Using right-triangles, we can calculate distance from drone's camera to the
            // imaginary line between the two bumpers.
            double BumpersDistance_CM = 12;

            // false distance between the center of top and bottom edges,
            // found using the alpha-x function for cameraHeight
            double bumperDistance_GradsY = bumperDistance_PX / resolution.Height * GlobalVariables.CameraVerticalFieldOfView;

            // ~convert to meters and return a public variable
            double distance = BumpersDistance_CM / 2 / Math.Tan(bumperDistance_GradsY / 2 * Math.PI / 180);

            vals.Error = err;


            // Normalized to -1..1 around the image center. SY is negated so up is positive.
            vals.SX = (float)bumpersCenter.X / (resolution.Width / 2f);
            vals.SY = -(float)bumpersCenter.Y / (resolution.Height / 2f);
            // Reaches -1 at 3 m and stays there beyond.
            vals.SZ = -(float)distance / 300;    // 3m is 1
            if (vals.SZ < -1)
                vals.SZ = -1;

            // RZ keeps the unscaled distance in cm.
            vals.RZ = (float)distance;
            vals.RX = vals.SX * GlobalVariables.CameraHorizontalFieldOfView * (float)distance / 43 / 4;
            vals.RY = (float)bumpersCenter.Y / 2 * (float)BumpersDistance_CM / (float)bumperDistance_PX;     // might be bullshit

            LastDronePosition = vals;

            rects.Clear();
            rects = null;       // explicitly destroy luls

            return vals;
        }

        /// <summary>
        /// Returns three channels: the mask sits in channel 2 for red bumpers or channel 1
        /// otherwise, with zeros elsewhere. The caller disposes it.
        /// </summary>
        public Mat GetHSVMasks(ref Mat srcImg)
        {
            Mat bgr = new Mat();
            CvInvoke.CvtColor(srcImg, bgr, ColorConversion.Rgb2Hsv);
            Mat thresholdedHSV = GetThresholdHSV(bgr);

            // Zero plane matching the mask's size and depth, so Merge accepts all three planes.
            Mat channel1Zero = new Mat(thresholdedHSV.Size, thresholdedHSV.Depth, 1); //single channel image
            channel1Zero.SetTo(new MCvScalar(0));
            Mat channel3As1 = new Mat();

            VectorOfMat mat = null;
            if (GlobalVariables.CurrentPlayer.RedBumpers)
                mat = new VectorOfMat(channel1Zero, channel1Zero, thresholdedHSV);
            else
                mat = new VectorOfMat(channel1Zero, thresholdedHSV, channel1Zero);

            CvInvoke.Merge(mat, channel3As1);

            thresholdedHSV.Dispose();
            channel1Zero.Dispose();
            mat.Dispose();
            bgr.Dispose();

            return channel3As1;
        }

        /// <summary>
        /// InRange gives 255 where all three channels lie within the inclusive bounds, else 0.
        /// Player values are cast to byte, so they must stay within 0..255. The caller disposes the
        /// result.
        /// </summary>
        private Mat GetThresholdHSV(Mat hsv)
        {
            Mat bgr = new Mat();

            Matrix<byte> range0Min = new Matrix<byte>(1, 3);
            Matrix<byte> range0Max = new Matrix<byte>(1, 3);

            if(GlobalVariables.CurrentPlayer.RedBumpers)
            {
                // looking for the orange color:
                range0Min.Data[0, 0] = (byte)player.HMin;
                range0Min.Data[0, 1] = (byte)player.SMin;
                range0Min.Data[0, 2] = (byte)player.VMin;

                range0Max.Data[0, 0] = (byte)player.HMax;
                range0Max.Data[0, 1] = (byte)player.SMax;
                range0Max.Data[0, 2] = (byte)player.VMax;
            }
            // otherwise, looking for the green color
            else
            {
                range0Min.Data[0, 0] = (byte)player.H2Min;
                range0Min.Data[0, 1] = (byte)player.S2Min;
                range0Min.Data[0, 2] = (byte)player.V2Min;

                range0Max.Data[0, 0] = (byte)player.H2Max;
                range0Max.Data[0, 1] = (byte)player.S2Max;
                range0Max.Data[0, 2] = (byte)player.V2Max;
            }

            CvInvoke.InRange(hsv, range0Min, range0Max, bgr);

            return bgr;
        }

        public Mat GetHSVEnhancement(ref Mat srcImg)
        {
            Mat option_mask = GetHSVMasks(ref srcImg);

            Mat GenHSV = new Mat();
            double alpha = .25;
            // srcImg must match the three-channel 8-bit mask in size and channels. Output =
            // 0.25·src + 0.75·mask + 45, saturated at 255: a mask pixel over black gives 236.
            CvInvoke.AddWeighted(srcImg, alpha, option_mask, 1 - alpha, 45, GenHSV);

            option_mask.Dispose();
            return GenHSV;
        }

        public void DrawDetection(ref Mat srcImg)
        {
            // (0,0) is the nothing-detected value set by GetDronePosition, so a detection at
            // column 0 also draws nothing.
            if (rightBumper.X == 0)
                return;

            MCvScalar color = new MCvScalar(0, 0, 255);
            float distance = EuclidDist(leftBumper, rightBumper);
            // Square of side 1.4 × the bumper distance around the midpoint, with 12 px ticks
            // inward. Example: 100 px gives radius 70 and side 140.
            int ringRadius = (int)(.7 * distance);
            int xCenter = (int)((leftBumper.X + rightBumper.X) / 2);
            int yCenter = (int)((leftBumper.Y + rightBumper.Y) / 2);
            System.Drawing.Rectangle rect = new System.Drawing.Rectangle(xCenter - ringRadius, yCenter - ringRadius, 2 * ringRadius, 2 * ringRadius);
            CvInvoke.Rectangle(srcImg, rect, color, 1, Emgu.CV.CvEnum.LineType.FourConnected);

            CvInvoke.Line(srcImg, new Point(xCenter, yCenter - ringRadius), new Point(xCenter, yCenter - ringRadius + 12), color, 1);
            CvInvoke.Line(srcImg, new Point(xCenter, yCenter + ringRadius), new Point(xCenter, yCenter + ringRadius - 12), color, 1);
            CvInvoke.Line(srcImg, new Point(xCenter - ringRadius, yCenter), new Point(xCenter - ringRadius + 12, yCenter), color, 1);
            CvInvoke.Line(srcImg, new Point(xCenter + ringRadius, yCenter), new Point(xCenter + ringRadius - 12, yCenter), color, 1);
        }

        public void CalibrateHSV()
        {
            SetToDefaultColorRanges();

            // PrintFPS decrements this per call while not flying and processes the samples at 1,
            // which is the (SampleSize+1)th call.
            player.CalibrationSamplesTillEnough = player.SampleSize + 1;

            CalibrationPoints = new List<Hsv>(player.SampleSize*4);
        }

        /// <summary>
        /// Resets the red and green HSV ranges to the player's default values.
        /// </summary>
        public void SetToDefaultColorRanges()
        {
            // Default Red Min HSV Min
            Hsv defaultMinRed = new Hsv(player.DefaultRedMinH, player.DefaultRedMinS, player.DefaultRedMinV);
            Hsv defaultMaxRed = new Hsv(player.DefaultRedMaxH, player.DefaultRedMaxS, player.DefaultRedMaxV);

            SetRedRanges(defaultMinRed, defaultMaxRed);

            Hsv defaultMinGreen = new Hsv(player.DefaultGreenMinH, player.DefaultGreenMinS, player.DefaultGreenMinV);
            Hsv defaultMaxGreen = new Hsv(player.DefaultGreenMaxH, player.DefaultGreenMaxS, player.DefaultGreenMaxV);

            SetGreenRanges(defaultMinGreen, defaultMaxGreen);
        }

        private void SetRedRanges(Hsv min, Hsv max)
        {
            player.HMin = (int)min.Hue;
            player.SMin = (int)min.Satuation;
            player.VMin = (int)min.Value;

            player.HMax = (int)max.Hue;
            player.SMax = (int)max.Satuation;
            player.VMax = (int)max.Value;
        }

        private void SetGreenRanges(Hsv min, Hsv max)
        {
            player.H2Min = (int)min.Hue;
            player.S2Min = (int)min.Satuation;
            player.V2Min = (int)min.Value;

            player.H2Max = (int)max.Hue;
            player.S2Max = (int)max.Satuation;
            player.V2Max = (int)max.Value;
        }

        public void ProcessCalibrationSamples()
        {
            // Throws if no frame was accepted during calibration, because CalibrationPoints is
            // then empty.
            Tuple<Hsv, Hsv> ranges = GetRanges(CalibrationPoints, 2, false);
            Hsv min = ranges.Item1;
            Hsv max = ranges.Item2;

            if(GlobalVariables.CurrentPlayer.RedBumpers)
            {
                SetRedRanges(min, max);
            }
            else
            {
                // The green lower Value, already clamped to 100..200, becomes 70..140.
                min.Value*= .7f;

                SetGreenRanges(min, max);
            }

            GlobalVariables.HSVOn = true;
        }

        private Tuple<Hsv, Hsv> GetRanges(List<Hsv> points, float rangeGain, bool hueZeroCrossing=false)
        {
            if (rangeGain < 0)
                throw new ArgumentOutOfRangeException("rangeGain", "rangeGain can't be lower than 0");

            if (points == null || points.Count == 0)
                throw new ArgumentNullException("points");

            // initializing the lower and upper bounds with the first element
            Hsv HSVmin = new Hsv(points[0].Hue, points[0].Satuation, points[0].Value);
            // Both bounds start at the first point, so min ≤ max always holds and the else-if
            // branches below are enough.
            Hsv HSVmax = new Hsv(points[0].Hue, points[0].Satuation, points[0].Value);

            // finding lower and upper bounds representing outliers:
            foreach (var point in points)
            {
                // bound spoken about here is not the same as in the ranges, which is reversed.

                if (point.Hue < HSVmin.Hue)
                {
                    HSVmin.Hue = point.Hue;
                }
                else if (point.Hue > HSVmax.Hue)
                {
                    HSVmax.Hue = point.Hue;
                }


                if (point.Satuation < HSVmin.Satuation)
                {
                    HSVmin.Satuation = point.Satuation;
                }
                else if (point.Satuation > HSVmax.Satuation)
                {
                    HSVmax.Satuation = point.Satuation;
                }


                if (point.Value < HSVmin.Value)
                {
                    HSVmin.Value = point.Value;
                }
                else if (point.Value > HSVmax.Value)
                {
                    HSVmax.Value = point.Value;
                }
            }

            double dHue = HSVmax.Hue - HSVmin.Hue;
            // The +2 keeps a saturation margin when all samples share one saturation: ±4 at gain
            // 2.
            double dSaturation = HSVmax.Satuation - HSVmin.Satuation + 2;
            double dValue = HSVmax.Value - HSVmin.Value;

            

            if((dHue >= 90) && hueZeroCrossing)
            {
                double temp = HSVmax.Hue;
                HSVmax.Hue = HSVmin.Hue;
                HSVmin.Hue = temp;
            }



            // Example: hues 10..20 at gain 2 have a spread of 10, so the bounds become 0 after
            // clamping and 40.
            HSVmin.Hue -= dHue * rangeGain;
            HSVmax.Hue += dHue * rangeGain;

            HSVmin.Satuation -= dSaturation * rangeGain;
            HSVmax.Satuation += dSaturation * rangeGain;
            // The value spread is capped at 30, so at gain 2 the lower bound drops by at most 60.
            dValue = Math.Min(30, dValue);
            HSVmin.Value -= dValue * rangeGain;
            HSVmax.Value += dValue * rangeGain;

            // putting the lower and upper bounds in "saftey zone"
            HSVmin.Hue = Math.Min(179, HSVmin.Hue);
            HSVmin.Hue = Math.Max(0, HSVmin.Hue);

            HSVmax.Hue = Math.Min(179, HSVmax.Hue);
            HSVmax.Hue = Math.Max(0, HSVmax.Hue);

            // The lower saturation ends in 130..200 and the lower value in 100..200. Upper bounds
            // are always 255.
            HSVmin.Satuation = Math.Max(130, HSVmin.Satuation);

            HSVmax.Satuation = 255;

            HSVmin.Value = Math.Max(100, HSVmin.Value);

            HSVmax.Value = 255;

            HSVmax.Satuation = 255;
            HSVmax.Value = 255;

            HSVmin.Satuation = Math.Min(200, HSVmin.Satuation);
            HSVmin.Value = Math.Min(200, HSVmin.Value);

            return Tuple.Create(HSVmin, HSVmax);
        }

        /// <summary>
        /// Used to auto-detect wether the screen is hitting the red or green bumpers.
        /// </summary>
        /// <returns></returns>
        public bool GuessBumperColor()
        {
            // Adds 2 - error (1 to 2 per good frame) to the color currently tried, then flips the
            // color so both get tested. Over 120, which takes at least 61 good frames, the leader
            // is fixed and false is returned. Ties go to green.
            GlobalVariables.DrawDetectionSqaure = false;

            if (GlobalVariables.CurrentPlayer.RedBumpers && (LastDronePosition.Error < 1))
                RedErrs += 2 - LastDronePosition.Error;
            else if (LastDronePosition.Error < 1)
                GreenErrs += 2 - LastDronePosition.Error;

            if (RedErrs > GreenErrs)
            {
                if (RedErrs > ErrThreshold)
                {
                    Speaker.speak(Localization.Resx.AppResources.OrangeBumpers);
                    GlobalVariables.DrawDetectionSqaure = true;
                    GlobalVariables.CurrentPlayer.RedBumpers = true;
                    return false;
                }
            }
            else if (GreenErrs > ErrThreshold)
            {
                Speaker.speak(Localization.Resx.AppResources.GreenBumpers);
                GlobalVariables.DrawDetectionSqaure = true;
                GlobalVariables.CurrentPlayer.RedBumpers = false;
                return false;
            }

            GlobalVariables.CurrentPlayer.RedBumpers = !GlobalVariables.CurrentPlayer.RedBumpers;

            return true;
        }

        /// <summary>
        /// Prints the current FPS on a Mat object.
        /// </summary>
        /// <param name="bgr"></param>
        public void PrintFPS(ref Mat bgr)
        {
            TimeSpan now = DateTime.Now.TimeOfDay;
            TimeSpan elaps = now - time;
            // TimeSpan.Milliseconds holds only 0..999, so a gap of a second or more adds just its
            // sub-second part.
            fpsSum += elaps.Milliseconds;
            fpsCount++;
            // Averages over 8 frames: 8 frames at 40 ms give 8000/320 = 25 FPS.
            if (fpsCount > 7)
            {
                GlobalVariables.LastFPSPrint = (1000 * fpsCount) / fpsSum;
                fpsCount = 0;
                fpsSum = 0;
            }
            time = now;

            App.BLEMessage.MSPquery(108);
            string fpsString = string.Format("FPS: {0:0.0}", GlobalVariables.LastFPSPrint);
            Point location = new Point(bgr.Cols - 130, bgr.Rows - 30);
            // A thick black pass under a thin white one keeps the text readable on any background.
            CvInvoke.PutText(bgr, fpsString, location, FontFace.HersheyPlain, 1, new MCvScalar(0, 0, 0), 3);
            CvInvoke.PutText(bgr, fpsString, location, FontFace.HersheyPlain, 1, new MCvScalar(255, 255, 255), 1);

            // The calibration countdown pauses while flying.
            if (App.BLEMessage.MwGui.isFlying <= 0)
            {
                if (player.CalibrationSamplesTillEnough > 0)
                {
                    if (player.CalibrationSamplesTillEnough == 1)
                        ProcessCalibrationSamples();

                    player.CalibrationSamplesTillEnough--;
                }
            }
        }
    }
}
