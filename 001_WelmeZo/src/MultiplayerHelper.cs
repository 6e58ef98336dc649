/*
 * Holds the fixed color tables that the game and the message codec share, and converts between
 * colors, bit strings, power-ups and display text. The base table has nine colors addressed by a
 * 1-based 4-bit index. The drone table holds the same first eight colors, addressed by a 0-based
 * 3-bit index. A dictionary pairs each app color with a second RGB value. The static constructor
 * fills all three once, and the Generate methods hand out copies.
 */
using System;
using System.Collections.Generic;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    public static class MultiplayerHelper
    {
        private static readonly List<CCColor3B> AllBaseColors;
        private static readonly List<CCColor3B> AllDroneColors;
        private static readonly Dictionary<CCColor3B, CCColor3B> AppColorToRealColorDictionary;

        static MultiplayerHelper()
        {
            AllBaseColors = new List<CCColor3B>();
            AllBaseColors.Add(CCColor3B.Red);
            AllBaseColors.Add(new CCColor3B(255,0,155));
            AllBaseColors.Add(CCColor3B.Orange);
            AllBaseColors.Add(CCColor3B.Yellow);
            AllBaseColors.Add(new CCColor3B(0, 255, 255));
            AllBaseColors.Add(CCColor3B.Green);
            AllBaseColors.Add(CCColor3B.Blue);
            AllBaseColors.Add(new CCColor3B(186, 85, 211));
            AllBaseColors.Add(CCColor3B.White);

            AllDroneColors = new List<CCColor3B>();
            AllDroneColors.Add(CCColor3B.Red);
            AllDroneColors.Add(new CCColor3B(255, 0, 155));
            AllDroneColors.Add(CCColor3B.Orange);
            AllDroneColors.Add(CCColor3B.Yellow);
            AllDroneColors.Add(new CCColor3B(0, 255, 255));
            AllDroneColors.Add(CCColor3B.Green);
            AllDroneColors.Add(CCColor3B.Blue);
            AllDroneColors.Add(new CCColor3B(186, 85, 211));

            // Some colors map to themselves, while others, such as the pink and purple entries,
            // map to a different RGB value.
            AppColorToRealColorDictionary = new Dictionary<CCColor3B, CCColor3B>()
            {
                {CCColor3B.Red, new CCColor3B(255,0,0)},
                {new CCColor3B(255,0,155), new CCColor3B(127,0,50)},
                {CCColor3B.Orange, new CCColor3B(255,127,0)},
                {CCColor3B.Yellow, new CCColor3B(255,255,0)},
                {new CCColor3B(0,255,255), new CCColor3B(0,255,255)},
                {CCColor3B.Green, new CCColor3B(0,255,0)},
                {CCColor3B.Blue, new CCColor3B(0,0,255)},
                {new CCColor3B(186, 85, 211), new CCColor3B(127, 0, 255)},
                {CCColor3B.White, new CCColor3B(255,255,255)}
            };
        }

        /// <summary>
        /// The 4-bit value is 1-based: '...0110' is 6 and returns AllBaseColors[5], Green. A value
        /// of 0 or of 10 to 15 falls outside the nine entries and throws.
        /// </summary>
        public static CCColor3B GetBaseColorFromBit(String bitMessage)
        {
            String bit4 = bitMessage.Substring(bitMessage.Length - 4);

            int baseIndex = Convert.ToInt32(bit4, 2);
            return AllBaseColors[baseIndex - 1];
        }

        /// <summary>
        /// Only Green and cyan get a label, and any other color yields an empty string.
        /// </summary>
        public static String GetPowerUpTextFromColor(CCColor3B color)
        {
            String returnText = "";
            returnText = color.Equals(CCColor3B.Green) ? AppResources.Nitro : returnText;
            returnText = color.Equals(new CCColor3B(0, 255, 255)) ? AppResources.Freeze : returnText;

            return returnText;
        }

        /// <summary>
        /// Encodes the drone table index as eight binary digits; for example, Yellow at index 3
        /// gives '00000011'. A color missing from the table also yields all zeros, the same code as
        /// Red.
        /// </summary>
        public static String DroneColorToBits(CCColor3B color)
        {
            for(int i=0; i<AllDroneColors.Count; i++)
            {
                if(AllDroneColors[i].Equals(color))
                {
                    return (Convert.ToString(i, 2).PadLeft(8,'0'));
                }
            }

            return "00000000";
        }

        /// <summary>
        /// Reads only the last three bits, so indices 0 to 7 cover the whole drone table and any
        /// higher bits are ignored.
        /// </summary>
        public static CCColor3B BitsToDroneColor(String bits)
        {
            String numColor = bits.Substring(bits.Length - 3);

            int i = Convert.ToInt32(numColor,2);
            return AllDroneColors[i];
        }

        public static List<CCColor3B> GenerateAllBaseColorList()
        {
            List<CCColor3B> returnValue = new List<CCColor3B>(AllBaseColors);
            return returnValue;
        }

        public static List<CCColor3B> GenerateAllDroneColorList()
        {
            List<CCColor3B> returnValue = new List<CCColor3B>(AllDroneColors);
            return returnValue;
        }

        public static Dictionary<CCColor3B, CCColor3B> GenerateAppToRealColorDictionary()
        {
            Dictionary<CCColor3B, CCColor3B> returnValue = new Dictionary<CCColor3B, CCColor3B>(AppColorToRealColorDictionary);
            return returnValue;
        }

        /// <summary>
        /// Compares against table positions: index 4 is cyan and index 5 is Green, the same two
        /// colors that GetPowerUpTextFromColor labels.
        /// </summary>
        public static PowerUp GetPowerUpFromColor(CCColor3B color)
        {
            if (color.Equals(AllBaseColors[4]))
            {
                return PowerUp.Freeze;
            }
            else if (color.Equals(AllBaseColors[5]))
            {
                return PowerUp.Nitro;
            }

            return PowerUp.None;
        }

        /// <summary>
        /// A color missing from the dictionary throws KeyNotFoundException.
        /// </summary>
        public static CCColor3B GetRealColor(CCColor3B color)
        {
            return AppColorToRealColorDictionary[color];
        }

        /// <summary>
        /// The third field holds hundredths of a second, and minutes do not wrap. For example,
        /// 83456 gives 1 minute, 23 seconds and 45 hundredths, written as "01:23:45".
        /// </summary>
        public static string MillisecondsToTime(long millis)
        {
            var milliseconds = millis % 1000 / 10;
            var seconds = millis / 1000 % 60;
            var minutes = millis / 1000 / 60;
            return string.Format("{0:00}:{1:00}:{2:00}", minutes, seconds, milliseconds);
        }
    }
}
