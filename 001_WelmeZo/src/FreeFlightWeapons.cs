/*
 * Maps each PlayerDebuf to the one-byte IR value written to dnb_snd_game or read from
 * dnb_rcv_game, and back again. The static constructor runs CreateDictionary once, building both
 * lookup tables from every value of the enum. The two public getters only read those tables. Each
 * message is BASIC_MESSAGE with extra '1' characters at positions 4 to 7, parsed as base 2.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelmeZo
{
	public static class FreeFlightWeapons
    {
		private const string BASIC_MESSAGE = "01110000";

        static Dictionary<PlayerDebuf, byte> DebufToByteDictionary;
        static Dictionary<byte, PlayerDebuf> ByteToDebufDictionary;

        static FreeFlightWeapons()
        {
            CreateDictionary();
        }

        /// <summary>
        /// An enum value missing from the table gives 0, the same byte that None maps to.
        /// </summary>
        public static byte GetIRMessageValue(PlayerDebuf type)
        {
            return DebufToByteDictionary.GetValueOrDefault(type, (byte)0);
        }

        /// <summary>
        /// A byte not in the table reads as None, so a stray received value triggers no effect.
        /// </summary>
        public static PlayerDebuf GetDebufValue(byte message)
        {
            return ByteToDebufDictionary.GetValueOrDefault(message, PlayerDebuf.None);
        }

        /// <summary>
        /// Example: Kick sets index 7, giving "01110001" = 113; MachineGun sets indices 4 and 5,
        /// giving "01111100" = 124.
        /// </summary>
        private static byte CreateIRMessage(PlayerDebuf type)
        {
            byte resultOrError = 0;

            switch (type)
            {
                case PlayerDebuf.Drop:
                    return CreateDropMessage();
                case PlayerDebuf.Flip:
                    return CreateFlipMessage();
                case PlayerDebuf.Freeze:
                    return CreateFreezeMessage();
                case PlayerDebuf.Kick:
                    return CreateKickMessage();
                case PlayerDebuf.MachineGun:
                    return CreateMachineGunMessage();
                case PlayerDebuf.Rotate:
                    return CreateRotateMessage();
                case PlayerDebuf.None:

                    return 0;
                // A PlayerDebuf member without its own case ends up here and also yields 0.
                default:
                    return resultOrError;
            }
        }

        /// <summary>
        /// ByteToDebufDictionary.Add throws on a repeated key, so every enum member needs a
        /// distinct byte. A member that reached the default case would repeat None's 0 and make
        /// type initialisation fail.
        /// </summary>
        private static void CreateDictionary()
        {
            DebufToByteDictionary = new Dictionary<PlayerDebuf, byte>();
            ByteToDebufDictionary = new Dictionary<byte, PlayerDebuf>();

            IEnumerable<PlayerDebuf> allDebufElements = Enum.GetValues(typeof(PlayerDebuf)).Cast<PlayerDebuf>();

            foreach (var element in allDebufElements)
            {
                byte message = CreateIRMessage(element);
                DebufToByteDictionary.Add(element, message);
                ByteToDebufDictionary.Add(message, element);
            }
        }

        /// <summary>
        /// Index 4 set: "01111000" = 120.
        /// </summary>
        private static byte CreateDropMessage()
        {
            char[] messageArray = BASIC_MESSAGE.ToCharArray();
            messageArray[4] = '1';
            return Convert.ToByte(new string(messageArray), 2);
        }

        /// <summary>
        /// Index 5 set: "01110100" = 116.
        /// </summary>
        private static byte CreateFlipMessage()
        {
            char[] messageArray = BASIC_MESSAGE.ToCharArray();
            messageArray[5] = '1';
            return Convert.ToByte(new string(messageArray), 2);
        }

        /// <summary>
        /// Index 6 set: "01110010" = 114.
        /// </summary>
        private static byte CreateFreezeMessage()
        {
            char[] messageArray = BASIC_MESSAGE.ToCharArray();
            messageArray[6] = '1';
            return Convert.ToByte(new string(messageArray), 2);
        }

        private static byte CreateKickMessage()
        {
            char[] messageArray = BASIC_MESSAGE.ToCharArray();
            messageArray[7] = '1';
            return Convert.ToByte(new string(messageArray), 2);
        }

        private static byte CreateMachineGunMessage()
        {
            char[] messageArray = BASIC_MESSAGE.ToCharArray();
            messageArray[4] = '1';
            messageArray[5] = '1';
            return Convert.ToByte(new string(messageArray), 2);
        }

        /// <summary>
        /// Indices 4 and 6 set: "01111010" = 122.
        /// </summary>
        private static byte CreateRotateMessage()
        {
            char[] messageArray = BASIC_MESSAGE.ToCharArray();
            messageArray[4] = '1';
            messageArray[6] = '1';
            return Convert.ToByte(new string(messageArray), 2);
        }
    }
}
