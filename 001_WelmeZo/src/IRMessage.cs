/*
 * Decodes and builds the bit-string messages sent to and from bases and drones, written as strings
 * of '0' and '1' characters. IRMessage sorts a message by its first and third characters. It then
 * hands the string to BaseMessage or DroneMessage, which read their color from the trailing bits
 * through MultiplayerHelper. DroneMessage also builds the shot messages.
 */
using System;
using CocosSharp;

namespace WelmeZo
{
    public class BaseMessage
    {
        public CCColor3B BaseColor { get; private set; }
        public bool PowerUp { get; private set; }
        public PowerUp PowerUpType { get; private set; }

        /// <summary>
        /// Reads the last four bits as a 1-based base color index and character 3 as the power-up
        /// flag. The power-up kind comes from the color, not from the flag.
        /// </summary>
        public BaseMessage(String bitMessage)
        {
            this.BaseColor = MultiplayerHelper.GetBaseColorFromBit(bitMessage);
            this.PowerUp = bitMessage[3] == '1';
            this.PowerUpType = MultiplayerHelper.GetPowerUpFromColor(this.BaseColor);
        }
    }

    public class DroneMessage
    {
        public CCColor3B DroneColor { get; private set; }
        public bool HeavyShot { get; private set; }

        public DroneMessage(String bitMessage)
        {
            this.DroneColor = MultiplayerHelper.BitsToDroneColor(bitMessage);
            this.HeavyShot = bitMessage[3] == '1';
        }

        /// <summary>
        /// DroneColorToBits returns the 8-bit palette index, and for the eight drone colors its
        /// first five characters are zero. Overwriting characters 0 to 3 gives the marker '0111',
        /// so Blue (index 6, '00000110') becomes '01110110'. That string passes
        /// GenerateDroneMessage with HeavyShot true.
        /// </summary>
        public static String CreateHeavyShot(CCColor3B color)
        {
            String message = MultiplayerHelper.DroneColorToBits(color);
            char[] charArray = message.ToCharArray();
            charArray[3] = '1';
            charArray[2] = '1';
            charArray[1] = '1';
            charArray[0] = '0';

            message = new string(charArray);

            return message;
        }

        /// <summary>
        /// Leaves character 3 at '0' and sets character 4 instead, so Blue becomes '01101110'.
        /// BitsToDroneColor reads only the last three bits, so the extra 1 does not change the
        /// decoded color.
        /// </summary>
        public static String CreateLightShot(CCColor3B color)
        {
            String message = MultiplayerHelper.DroneColorToBits(color);
            char[] charArray = message.ToCharArray();
            charArray[4] = '1';
            charArray[2] = '1';
            charArray[1] = '1';
            charArray[0] = '0';

            message = new string(charArray);

            return message;
        }
    }

    public static class IRMessage
    {
        static IRMessage()
        {

        }

        public static BaseMessage GenerateBaseMessage(String bitMessage)
        {
            if(bitMessage[2] == '0' && bitMessage[0] == '1') //Base message
            {
                return new BaseMessage(bitMessage);
            }

            return null;
        }

        public static DroneMessage GenerateDroneMessage(String bitMessage)
        {
            if (bitMessage[2] == '1' && bitMessage[0] == '0') //Drone message
            {
                return new DroneMessage(bitMessage);
            }

            return null;
        }
    }
}
