/*
 * Holds one lobby player's name, color and ready flag, and converts it to and from '$'-separated
 * text. ToDataMessage writes a single record. DataMessageToPlayerInfo reads one back and tags it
 * with the given address. DataMessageToPlayersInfo reads the records that follow a "PlayersInfo"
 * prefix.
 */
using System;
using CocosSharp;
using System.Collections.Generic;
using System.Net;

namespace WelmeZo
{
    public class PlayerInfo
    {
        public string Name { get; private set; }
        public CCColor3B Color { get; private set; }
        public bool Ready { get; private set; }

        /// <summary>
        /// Only the two parsing methods set this, so a player built with the constructor keeps it
        /// null.
        /// </summary>
        public IPAddress PlayerIPAddress { get; private set; }


        public PlayerInfo(string name, CCColor3B color, bool ready)
        {
            this.Name = name;
            this.Color = color;
            this.Ready = ready;
        }

        public void UpdateInfo(CCColor3B color, bool ready)
        {
            this.UpdateColor(color);
            this.UpdateReady(ready);
        }

        public void UpdateReady(bool ready)
        {
            this.Ready = ready;
        }

        public void UpdateColor(CCColor3B color)
        {
            this.Color = color;
        }

        /// <summary>
        /// Produces text such as "PlayerInfo$P1$255,0,0$True$". The name must not contain '$' or
        /// "PlayerInfo", because the parsers split on both.
        /// </summary>
        public string ToDataMessage()
        {
            string colorString = this.Color.R+","+this.Color.G+","+this.Color.B;
            string readyString = this.Ready.ToString();

            return "PlayerInfo" + "$" + this.Name+ "$" + colorString + "$" + readyString + "$";
        }

        /// <summary>
        /// Field 0 is the "PlayerInfo" tag, followed by the name, the color and the ready flag, and
        /// the trailing '$' leaves an empty last field. Malformed fields throw from array indexing
        /// or Parse, while a different prefix returns null.
        /// </summary>
        public static PlayerInfo DataMessageToPlayerInfo(string message, IPAddress ipAddress)
        {
            if(message.StartsWith("PlayerInfo", StringComparison.Ordinal))
            {
                string[] params_0 = message.Split('$');

                string name = params_0[1];

                string[] colorParams = params_0[2].Split(',');
                CCColor3B color = new CCColor3B(Byte.Parse(colorParams[0]), Byte.Parse(colorParams[1]), Byte.Parse(colorParams[2]));

                bool ready = bool.Parse(params_0[3]);

                PlayerInfo playerInfo = new PlayerInfo(name, color, ready);
                playerInfo.PlayerIPAddress = ipAddress;

                return playerInfo;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Splitting on "PlayerInfo" leaves the prefix in element 0, which the loop skips by
        /// starting at 1. Each later piece begins with '$', so the name is again field 1. Every
        /// player gets the server's address. A message without the prefix gives an empty list, not
        /// null.
        /// </summary>
        public static List<PlayerInfo> DataMessageToPlayersInfo(string message, IPAddress serverIPaddress)
        {
            List<PlayerInfo> returnList = new List<PlayerInfo>();

            if (message.StartsWith("PlayersInfo", StringComparison.Ordinal))
            {
                string[] playerInfosList = message.Split(new string[]{ "PlayerInfo" }, StringSplitOptions.None);

                for(int i=1; i<playerInfosList.Length; i++)
                {
                    string[] params_0 = playerInfosList[i].Split('$');

                    string name = params_0[1];

                    string[] colorParams = params_0[2].Split(',');
                    CCColor3B color = new CCColor3B(Byte.Parse(colorParams[0]), Byte.Parse(colorParams[1]), Byte.Parse(colorParams[2]));

                    bool ready = bool.Parse(params_0[3]);

                    PlayerInfo playerInfo = new PlayerInfo(name, color, ready);
                    playerInfo.PlayerIPAddress = serverIPaddress;

                    returnList.Add(playerInfo);
                }
            }

            return returnList;
        }
    }

   
}
