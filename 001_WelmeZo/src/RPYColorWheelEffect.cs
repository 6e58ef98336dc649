/*
 * Colors the drone's LEDs from its tilt. The direction of the angx/angy reading chooses the hue
 * and its magnitude raises the brightness. The HSV pixel is converted to RGB with Emgu CV, the
 * color is set on the drone, and then MSPquery(108) is called.
 */
using System;
using WelmeZo;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;

namespace WelmeZo
{
    public class RPYColorWheelEffect : LedEffect
    {
        public RPYColorWheelEffect()
        {
            this.SetLifespan();
        }

        public RPYColorWheelEffect(float lifespanSeconds)
        {
            this.SetLifespan(lifespanSeconds);
        }

        protected override void SendLedData()
        {
            double angle = Math.Atan2(App.BLEMessage.MwGui.angy, App.BLEMessage.MwGui.angx);
            double distance = App.BLEMessage.MwGui.angy * App.BLEMessage.MwGui.angy + App.BLEMessage.MwGui.angx * App.BLEMessage.MwGui.angx;
            distance = Math.Sqrt(distance);

            //Hue 0-179 (*2 => 360)
            byte hue = (byte) ((angle + Math.PI) * 90 / Math.PI);
            //Saturation 0-255, full saturation
            byte saturation = 255;
            //Value brightness 155-255
            byte value = (byte) (155 + Helpers.ConvertRange(0, 30, 0, 100, (int) distance));

            // One row of two 3-channel pixels; only the first pixel is filled in and read.
            byte[,,] array = new byte[1, 2, 3];
            array[0, 0, 0] = hue;
            array[0, 0, 1] = saturation;
            array[0, 0, 2] = value;
            Image<Hsv, byte> hsvimg = new Image<Hsv, byte>(array);
            Image<Rgb, byte> rgbimg = new Image<Rgb, byte>(array);
            CvInvoke.CvtColor(hsvimg, rgbimg, ColorConversion.Hsv2Rgb);

            byte blue = rgbimg.Data[0, 0, 0];
            byte green = rgbimg.Data[0, 0, 1];
            byte red = rgbimg.Data[0, 0, 2];

            CocosSharp.CCColor3B color = new CocosSharp.CCColor3B(blue, green, red);
            DroneDevice.SetDroneColor(color);
            App.BLEMessage.MSPquery(108);
        }
    }
}
