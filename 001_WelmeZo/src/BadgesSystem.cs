/*
 * Holds the list of badges and builds the default set. AddBadges replaces the list with twelve new
 * badges, each starting at value 0. They are added in the same order as the id constants, so after
 * AddBadges the list index of each badge equals its id. AddBadge only appends, and it needs
 * AddBadges to have created the list first.
 */
namespace WelmeZo
{
    using System;
    using System.Collections.Generic;
    using CocosSharp;
    using WelmeZo.Localization.Resx;
    using Xamarin.Forms;

    [Serializable]
    public class BadgesSystem
    {
        /// <summary>
        /// Stays null until AddBadges runs, so AddBadge throws before that.
        /// </summary>
        public List<Badge> Badges;

        /// <summary>
        /// Each id is stored in its badge and passed on to the earned-badge indicator.
        /// </summary>
        public const int ACADEMY = 0;
        public const int TRICKS_DONE = 1;
        public const int AR = 2;
        public const int GUNS = 3;
        public const int DISTANCE = 4;
        public const int TIME = 5;
        public const int RACE = 6;
        public const int TRICKS_OWNED = 7;
        public const int POINTS = 8;
        public const int PANTHOREA = 9;
        public const int BATTLE = 10;
        public const int BASE_CONQUER = 11;

        public void AddBadges()
        {
            this.Badges = new List<Badge>();

            // Academy overrides the doubled defaults, which would be 15, 30 and 60, with 15, 50
            // and 95.
            Badge academyBadge = new Badge("ACADEMY", 0, 15, "Drone n base\nAcademy".ToUpper(), ACADEMY);
            academyBadge.SilverThreshold = 50;
            academyBadge.GoldThreshold = 95;
            this.Badges.Add(academyBadge);

            // Bronze 7 gives silver 14 and gold 28 by the constructor's doubling.
            Badge trickOwnerBadge = new Badge("Tricks", 0, 7, "Trickster".ToUpper(), TRICKS_DONE);
            this.Badges.Add(trickOwnerBadge);

            Badge ARbadge = new Badge("AR", 0, 20, "AR Conqueror".ToUpper(), AR);
            this.Badges.Add(ARbadge);

            Badge gunsBadge = new Badge("Guns Owner", 0, 20, "Gun owner".ToUpper(), GUNS);
            this.Badges.Add(gunsBadge);

            // Bronze 10 gives silver 20 and gold 40; the remaining badges use 20, 40 and 80.
            Badge distanceBadge = new Badge("Distance", 0, 10, "Traveler".ToUpper(), DISTANCE);
            this.Badges.Add(distanceBadge);

            Badge timeBadge = new Badge("TIME", 0, 20, "Pilot".ToUpper(), TIME);
            this.Badges.Add(timeBadge);

            Badge raceBadge = new Badge("RACE", 0, 20, "Racer".ToUpper(), RACE);
            this.Badges.Add(raceBadge);
            
            Badge tricksOwnedBadge = new Badge("Tricks Owner", 0, 20, "Trick owner".ToUpper(), TRICKS_OWNED);
            this.Badges.Add(tricksOwnedBadge);
            
            Badge pointsBadge = new Badge("Points", 0, 20, "Trump status".ToUpper(), POINTS);
            this.Badges.Add(pointsBadge);

            Badge panthoreaBadge = new Badge("Panthorea", 0, 20, "Panthorea\nConqueror".ToUpper(), PANTHOREA);
            this.Badges.Add(panthoreaBadge);

            Badge battleBadge = new Badge("Battle", 0, 20, "Forged in\nBattles".ToUpper(), BATTLE);
            this.Badges.Add(battleBadge);

            Badge baseConquererBadge = new Badge("Base conqueror", 0, 20, "Base\nconqueror".ToUpper(), BASE_CONQUER);
            this.Badges.Add(baseConquererBadge);
        }

        public void AddBadgesLegacy()
        {

        }

        /// <summary>
        /// Appends after the defaults, so the new badge's index is the count before the call, not
        /// necessarily its id.
        /// </summary>
        public void AddBadge(Badge badge)
        {
            this.Badges.Add(badge);
        }
    }
}
