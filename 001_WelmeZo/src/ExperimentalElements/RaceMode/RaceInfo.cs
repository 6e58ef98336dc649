/*
 * Converts race setup and per-player race results to and from '$'-separated text, and bundles
 * several player results into one '#'-separated message. RaceGameInfo and RacePlayerStatus each
 * pair a ToDataMessage writer with a static parser. The parser checks the header, splits the text
 * and rebuilds the object by field position, or returns null for any other header. Because fields
 * are found only by their separators, names must not contain '$' or '#', or the fields no longer
 * line up when the text is split.
 */
using System;
using System.Collections.Generic;
using CocosSharp;

namespace WelmeZo
{
    public class RaceGameInfo
    {
        public string Name { get; set; }
        public int LapCount { get; set; } = 1;
        public List<CCColor3B> RaceTrackOrder { get; set; }
        public bool DeathRace { get; set; }
        public bool Mortality { get; set; }

        public RaceGameInfo(string name, int laps, List<CCColor3B> raceTrack, bool deathRace, bool mortality)
        {
            Name = name;
            LapCount = laps;
            RaceTrackOrder = raceTrack;
            DeathRace = deathRace;
            Mortality = mortality;
        }

        /// <summary>
        /// Writes the header, name, lap count, both flags as True/False and then the track colors.
        /// For example, three laps, no death race, mortality on and a red-then-blue track give
        /// RaceGameSetup$name$3$False$True$255,0,0;0,0,255.
        /// </summary>
        public string ToDataMessage()
        {
            string msg = "RaceGameSetup$";
            msg += Name + "$";
            msg += LapCount + "$";
            msg += DeathRace.ToString() + "$";
            msg += Mortality.ToString() + "$";

            //Track data
            for (int i = 0; i < RaceTrackOrder.Count; i++)
            {
                CCColor3B color = RaceTrackOrder[i];
                string colorMsg = color.R + "," + color.G + "," + color.B;
                // A ';' follows every color except the last, so the track field splits back into
                // exactly Count entries with no empty tail.
                colorMsg = (i == RaceTrackOrder.Count - 1) ? colorMsg : colorMsg + ";";
                msg += colorMsg;
            }

            return msg;

        }

        /// <summary>
        /// Reads the layout written by ToDataMessage by position. bool.Parse accepts the True/False
        /// text that bool.ToString writes.
        /// </summary>
        public static RaceGameInfo DataMessageToRaceGameInfo(string message)
        {
            if (message.StartsWith("RaceGameSetup", StringComparison.InvariantCulture))
            {
                string[] division = message.Split('$');
                string name = division[1];
                int laps = int.Parse(division[2]);
                bool deathRace = bool.Parse(division[3]);
                bool mortality = bool.Parse(division[4]);
                // The track needs at least one color. An empty sixth field splits into one empty
                // string, and byte.Parse throws on it, as it does for any component outside 0 to
                // 255.
                string[] trackInfo = division[5].Split(';');
                List<CCColor3B> track = new List<CCColor3B>();
                for (int i = 0; i < trackInfo.Length; i++)
                {
                    string[] colorInfo = trackInfo[i].Split(',');
                    CCColor3B color = new CCColor3B(byte.Parse(colorInfo[0]), byte.Parse(colorInfo[1]), byte.Parse(colorInfo[2]));
                    track.Add(color);
                }
                return new RaceGameInfo(name, laps, track, deathRace, mortality);
            }
            else return null;
        }

    }

    public class RacePlayerStatus
    {
        public string Name { get; private set; }
        public long Time { get; private set; }

        public bool Racing { get; private set; } = true;
        public bool Alive { get; private set; } = true;
        public CCColor3B Color { get; private set; }

        public RacePlayerStatus(string name, long time, bool racing, bool alive, CCColor3B color)
        {
            Name = name;
            Time = time;
            Racing = racing;
            Alive = alive;
            Color = color;
        }

        /// <summary>
        /// Only the time and the two flags change, while the name and color stay as constructed.
        /// RaceTable relies on this when it merges an update into an existing entry.
        /// </summary>
        public void Update(long time, bool racing, bool alive)
        {
            Time = time;
            Racing = racing;
            Alive = alive;
        }

        /// <summary>
        /// Uses the same '$' layout as the setup message, but the last field is a single r,g,b
        /// color and there is no trailing separator.
        /// </summary>
        public string ToDataMessage()
        {
            string msg = "RacePlayerStatus$";
            msg += Name + "$";
            msg += Time + "$";
            msg += Racing.ToString() + "$";
            msg += Alive.ToString() + "$";
            msg += Color.R + "," + Color.G + "," + Color.B ;

            return msg;

        }

        public static RacePlayerStatus DataMessageToRacePlayerStatus(string message)
        {
            // The check is case sensitive, so the list header RacePlayersStatus (lower-case s
            // after Player) does not match here.
            if (message.StartsWith("RacePlayerStatus", StringComparison.InvariantCulture))
            {
                string[] division = message.Split('$');
                string name = division[1];
                long time = long.Parse(division[2]);
                bool racing = bool.Parse(division[3]);
                bool alive = bool.Parse(division[4]);
                string[] colorDiv = division[5].Split(',');
                CCColor3B color = new CCColor3B(byte.Parse(colorDiv[0]), byte.Parse(colorDiv[1]), byte.Parse(colorDiv[2]));

                return new RacePlayerStatus(name, time, racing, alive, color);
            }
            else return null;
        }

        /// <summary>
        /// Every entry is followed by '#', so the result always ends in '#'. An empty list gives
        /// just the header and one '#'.
        /// </summary>
        public static string RacePlayerStatusListToDataMessage(List<RacePlayerStatus> inputList)
        {
            string msg = "RacePlayersStatus#";
            for (int i = 0; i < inputList.Count; i++)
            {
                msg += inputList[i].ToDataMessage() + "#";
            }
            return msg;
        }

        /// <summary>
        /// Returns null for a foreign header, but an empty list when the message holds no entries.
        /// </summary>
        public static List<RacePlayerStatus> DataMessageToRacePlayersStatus(string message)
        {
            List<RacePlayerStatus> outputList = new List<RacePlayerStatus>();
            if (message.StartsWith("RacePlayersStatus", StringComparison.InvariantCulture))
            {
                string[] division = message.Split('#');
                //skip the header and the trailing empty entry
                for (int i = 1; i < division.Length - 1; i++)
                {
                    RacePlayerStatus statusItem = DataMessageToRacePlayerStatus(division[i]);
                    outputList.Add(statusItem);
                }
                return outputList;
            }
            else return null;
        }

    }
}
