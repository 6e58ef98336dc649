/*
 * Holds the battle settings that a host shares with joining players, and converts them to and from
 * one '$'-separated text message. ToDataMessage writes the BattleGameSetup prefix, the name, the
 * lives and the two action enum names. DataMessageToBattleGameInfo reverses this and returns null,
 * rather than throwing, for any message it cannot read.
 */
using System;

namespace WelmeZo
{
    public class BattleGameInfo
    {
        public string Name;
        public int Lives { get; set; } = 5;
        public PlayerDebuf TopAction { get; set; } = PlayerDebuf.Kick;
        public PlayerDebuf BottomAction { get; set; } = PlayerDebuf.Rotate;

        public BattleGameInfo(string name, int lives, PlayerDebuf topAction, PlayerDebuf bottomAction)
        {
            Name = name;
            Lives = lives;
            TopAction = topAction;
            BottomAction = bottomAction;
        }

        public string ToDataMessage()
        {
            // Example: name "Host's game", 20 lives, MachineGun, Rotate gives
            // "BattleGameSetup$Host's game$20$MachineGun$Rotate". The enums are written by name so
            // that Enum.TryParse can read them back.
            string message = "BattleGameSetup" + "$";
            message += Name + "$";
            message += Lives + "$";
            message += TopAction + "$";
            message += BottomAction.ToString();

            return message;
        }

        public static BattleGameInfo DataMessageToBattleGameInfo(string message) 
        {
            if (message.StartsWith("BattleGameSetup", StringComparison.Ordinal))
            {
                string[] messageParts = message.Split('$');
                // Fewer than five fields (the prefix plus four values) means the message is
                // incomplete. Any fields after the fifth are ignored.
                if (messageParts.Length < 5)
                {
                    return null;
                }

                string name = messageParts[1];
                int lives;
                PlayerDebuf topAction;
                PlayerDebuf bottomAction;
                // A lives value that is not an integer, or an unknown action name, makes the whole
                // message yield null instead of a partly filled object.
                if (!Int32.TryParse(messageParts[2], out lives) ||
                    !Enum.TryParse(messageParts[3], out topAction) ||
                    !Enum.TryParse(messageParts[4], out bottomAction))
                {
                    return null;
                }
                return new BattleGameInfo(name, lives, topAction, bottomAction);
            }

            return null;
        }
    }
}
