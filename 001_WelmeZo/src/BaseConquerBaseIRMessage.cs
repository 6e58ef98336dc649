/*
 * Decodes one received infrared byte into base status flags, returning null unless the byte's
 * fixed header bits match.
 */
using System;
namespace WelmeZo
{
    public class BaseConquerBaseIRMessage
    {
        public bool BaseAlive { get; private set; }
        public bool BaseAttacking { get; private set; }

        private BaseConquerBaseIRMessage()
        {

        }

        public static BaseConquerBaseIRMessage CreateBaseMessage(byte message)
        {
            // Index 0 is the most significant bit, and the header must read 1?0000??. For example,
            // 0x83 (10000011) gives alive and attacking, and 0x90 (10010000) returns null.
            var pole = System.Convert.ToString(message, 2).PadLeft(8, '0').ToCharArray();
            if (pole[0] == '1' && pole[2] == '0' && pole[3] == '0' && pole[4] == '0' && pole[5] == '0')
            {
                var baseMessage = new BaseConquerBaseIRMessage();
                // Alive needs bit 0 set and bit 6 clear, so 0xC1 passes the header check but
                // reports not alive.
                baseMessage.BaseAlive = (pole[7] == '1' && pole[1] == '0');
                baseMessage.BaseAttacking = (pole[6] == '1');

                return baseMessage;
            }
            else{
                return null;
            }

        }
    }
}
