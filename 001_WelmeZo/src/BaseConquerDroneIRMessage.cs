/*
 * Builds outgoing infrared shot bytes by writing a power value into fixed eight-bit templates.
 */
using System;
namespace WelmeZo
{
    public class BaseConquerDroneIRMessage
    {
        private const string BASIC_DRONE_DAMAGE_MESSAGE = "00110000";
        private const string BASIC_BASE_DAMAGE_MESSAGE = "11100000";

        public BaseConquerDroneIRMessage()
        {
        }

        public static byte CreateDroneShotMessage(byte power)
        {
            // For power 0 to 3, the two binary digits fill the last two bits, so power 2 gives
            // 00110010, or 50. Larger values give longer strings, so indices 0 and 1 then take
            // their two highest bits.
            char[] male = System.Convert.ToString(power, 2).PadLeft(2, '0').ToCharArray();
            char[] veľké = BASIC_DRONE_DAMAGE_MESSAGE.ToCharArray();

            veľké[7] = male[1];
            veľké[6] = male[0];

            return System.Convert.ToByte(new string(veľké), 2);
        }

        public static byte CreateBaseShotMessage(byte power)
        {
            // Only the first digit of the unpadded string is used, so any nonzero power sets bit 2
            // (228) and zero gives 224.
            char[] male = System.Convert.ToString(power, 2).ToCharArray();
            char[] veľké = BASIC_BASE_DAMAGE_MESSAGE.ToCharArray();

            veľké[5] = male[0];

            return System.Convert.ToByte(new string(veľké), 2);
        }
    }
}
