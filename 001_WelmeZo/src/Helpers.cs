using System;
using CocosSharp;

namespace WelmeZo
{
    // Small numeric and colour helpers used across the game.
    public static class Helpers
    {
        /// <summary>
        /// When min exceeds max, the result is max.
        /// </summary>
        public static double Clamp(double value, double min, double max)
        {
            return Math.Min(Math.Max(value, min), max);
        }

        public static int Clamp(int value, int min, int max)
        {
            return Math.Min(Math.Max(value, min), max);
        }

        public static bool IsBetween(double value, double min, double max, bool inclusive = true)
        {
            return inclusive ? value >= min && value <= max : value > min && value < max;
        }

        // Maps value from the range [originalStart, originalEnd] to [newStart, newEnd].
        public static int ConvertRange(int originalStart, int originalEnd, int newStart, int newEnd, int value)
        {
            // This extrapolates without clamping and needs distinct originalStart and originalEnd.
            // ConvertRange(0, 100, 0, 255, 50) gives 127, the 127.5 cut toward zero.
            double scale = (double)(newEnd - newStart) / (originalEnd - originalStart);
            return (int)(newStart + (value - originalStart) * scale);
        }

        // Hue, saturation and lightness in 0..1.
        public static CCColor3B FromHSL(float h, float s, float l)
        {
            // For example, FromHSL(0, 1, 0.5) gives q = 1 and p = 0, which yields red (255, 0, 0).
            float q = l < 0.5f ? l * (1 + s) : l + s - l * s;
            float p = 2 * l - q;
            return new CCColor3B(HueToByte(p, q, h + 1f / 3), HueToByte(p, q, h), HueToByte(p, q, h - 1f / 3));
        }

        static byte HueToByte(float p, float q, float t)
        {
            // This wraps t into 0..1 once, which is enough for the ±1/3 offsets while h stays
            // within 0..1.
            t = t < 0 ? t + 1 : t > 1 ? t - 1 : t;
            float v = t < 1f / 6 ? p + (q - p) * 6 * t : t < 0.5f ? q : t < 2f / 3 ? p + (q - p) * (2f / 3 - t) * 6 : p;
            return (byte)Math.Round(Clamp(v, 0, 1) * 255);
        }

        // Firmware version number as the drone reports it (112) to the text shown to the player (1.1.2).
        public static string GetVersion(int firmwareVersion)
        {
            return string.Join(".", firmwareVersion.ToString().ToCharArray());
        }
    }
}
