/*
 * Shows the player's overall academy progress as five stars that fill from the bottom, and
 * promotes the player through ranks as the total score rises. The constructor reads the score from
 * the player's levels. When the node joins a scene, AddStars builds the stars, AddAssets creates
 * the rank pop-up, and UpdateStars turns the score into a percentage of MaxScore. UpdateStars then
 * fills the star for the matching 20 percent band and, when the rank changes, stores it and shows
 * the pop-up on the parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CocosSharp;

namespace WelmeZo
{
    public class PlayerRewardTimer : CCNode
    {
        /// <summary>
        /// Filled star overlays. After AddStars sorts them by height, index 0 is the bottom star
        /// and index 4 the top one.
        /// </summary>
        private List<CCProgressTimer> StarsTimer;
        private List<CCSprite> StarsBackground;
        private CCProgressTimer ActiveStar;
        private CCSprite InactiveStar;

        public int CurrentScore { get; set; }
        public float Percentage { get; set; }

        /// <summary>
        /// Three points per level minus three, read from GlobalVariables.CurrentPlayer rather than
        /// from the constructor's player; for 10 levels this is 27.
        /// </summary>
        private float MaxScore { get; set; } = GlobalVariables.CurrentPlayer.PlayerLevels.LevelCount * 3 - 3;
        private TextWindow UpdateRankWindow;
        private Player ThisPlayer;
        private string RankText;
        private string RankShortcut;

        public PlayerRewardTimer(Player player)
        {
            ThisPlayer = player;
            StarsTimer = new List<CCProgressTimer>();
            StarsBackground = new List<CCSprite>();
            // The score is read once here; later changes show only when a caller passes a new
            // score to UpdateStars.
            CurrentScore = ThisPlayer.PlayerLevels.CountScore();
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            // Order matters: UpdateStars indexes the StarsTimer list filled by AddStars, and it
            // may add UpdateRankWindow, created by AddAssets, to Parent.
            AddStars();
            AddAssets();
            UpdateStars(CurrentScore);
        }

        private void AddAssets()
        {
            UpdateRankWindow = new TextWindow("");
        }

        /// <summary>
        /// Builds five background stars in a chevron: i = 0 gives (0, 0), i = 1 gives (-12, 45) and
        /// (-12, -45), and i = 2 gives (-36, 90) and (-36, -90).
        /// </summary>
        private void AddStars()
        {
            for (int i = 0; i < 3; i++)
            {
                if (i == 2)
                {
                    InactiveStar = new CCSprite("images/HDGraphic/star-inactive.png");
                    InactiveStar.Position = new CCPoint((0) - i * 18, 0 + i * 45);
                    InactiveStar.Scale = .5f;
                    StarsBackground.Add(InactiveStar);
                    AddChild(InactiveStar);
                }
                else
                {
                    InactiveStar = new CCSprite("images/HDGraphic/star-inactive.png");
                    InactiveStar.Position = new CCPoint((0) - i * 12, 0 + i * 45);
                    InactiveStar.Scale = .5f;
                    StarsBackground.Add(InactiveStar);
                    AddChild(InactiveStar);
                }

                if (i > 0)
                {
                    if (i == 2)
                    {
                        InactiveStar = new CCSprite("images/HDGraphic/star-inactive.png");
                        InactiveStar.Position = new CCPoint((0) - i * 18, 0 - i * 45);
                        InactiveStar.Scale = .5f;
                        StarsBackground.Add(InactiveStar);
                        AddChild(InactiveStar);
                    }
                    else
                    {
                        InactiveStar = new CCSprite("images/HDGraphic/star-inactive.png");
                        InactiveStar.Position = new CCPoint((0) - i * 12, 0 - i * 45);
                        InactiveStar.Scale = .5f;
                        StarsBackground.Add(InactiveStar);
                        AddChild(InactiveStar);
                    }
                }
            }

            // Each background star gets a progress-timer twin at the same position. Midpoint (0,
            // 0) with BarChangeRate (0, 1) fills it from the bottom up, and the start value of 100
            // shows every star full until UpdateStars lowers it.
            foreach (var star in StarsBackground)
            {
                ActiveStar = new CCProgressTimer("images/HDGraphic/star-active");
                ActiveStar.Type = CCProgressTimerType.Bar;
                ActiveStar.Midpoint = new CCPoint(0, 0);
                ActiveStar.BarChangeRate = new CCPoint(0, 1);
                ActiveStar.Scale = .5f;
                ActiveStar.Position = star.Position;
                ActiveStar.Percentage = 100f;

                AddChild(ActiveStar);
                StarsTimer.Add(ActiveStar);
            }

            // Sorting by Y turns the insertion order (0, 45, -45, 90, -90) into bottom-to-top
            // order, which the 20 percent bands in UpdateStars rely on.
            StarsTimer = StarsTimer.OrderBy(o => o.PositionY).ToList();
        }

        private float UpdatePercentage(int score)
        {
            // Float division against MaxScore: with MaxScore 27, a score of 9 gives 9 / 0.27 =
            // 33.33.
            Percentage = (score / (MaxScore / 100));
            return Percentage;
        }

        /// <summary>
        /// Each 20 percent band owns one star: its fill is (Percentage - band floor) / 0.2, stars
        /// above it drop to 0, and stars below it keep their value. A percentage above 100 matches
        /// no band. Example: 33.33 sets StarsTimer[1] to 66.67, sets stars 2 to 4 to 0, and grants
        /// Private through GrantRank.
        /// </summary>
        public void UpdateStars(int score)
        {
            Percentage = UpdatePercentage(score);
            if (Percentage <= 20)
            {
                StarsTimer[0].Percentage = Percentage / 0.2f;
                for (int i = 1; i < 5; i++)
                {
                    StarsTimer[i].Percentage = 0f;
                }

                // Within a band that ends at 20, 40, 60, 80 or 100, the cast matches the top only
                // when the percentage is exactly that value, so the next rank comes only on the
                // exact boundary.
                if ((int)Percentage == 20)
                {
                    RankText = "Private";
                    RankShortcut = "Pvt.";
                    // The check reads the constructor's player, but the new rank is written to
                    // GlobalVariables.CurrentPlayer. The pop-up is added to the parent before
                    // SetText because TextWindow creates its label only when it is added.
                    if (ThisPlayer.Rank != RankText)
                    {
                        GlobalVariables.CurrentPlayer.Rank = RankText;
                        this.Parent.AddChild(UpdateRankWindow);
                        UpdateRankWindow.SetText("You achieved new rank. Your new rank is: " + RankText);
                    }
                }
                else
                {
                    // Below 20 percent the text becomes Cadet, but nothing is written to the
                    // player and no pop-up appears.
                    RankText = "Cadet";
                    RankShortcut = "";
                }
            }

            if (Percentage <= 40 && Percentage > 20)
            {
                StarsTimer[1].Percentage = (Percentage - 20) / 0.2f;
                for (int i = 2; i < 5; i++)
                {
                    StarsTimer[i].Percentage = 0f;
                }

                if ((int)Percentage == 40)
                {
                    RankText = "Lieutenant";
                    RankShortcut = "Lt.";
                    if (ThisPlayer.Rank != RankText)
                    {
                        GlobalVariables.CurrentPlayer.Rank = RankText;
                        this.Parent.AddChild(UpdateRankWindow);
                        UpdateRankWindow.SetText("You achieved new rank. Your new rank is: " + RankText);
                    }
                }
                else
                {
                    // Strictly inside a band, the player holds the rank of the band's lower
                    // boundary; GrantRank applies it only if it differs from the stored rank.
                    RankText = "Private";
                    RankShortcut = "Pvt.";
                    GrantRank();
                }
            }

            if (Percentage <= 60 && Percentage > 40)
            {
                StarsTimer[2].Percentage = (Percentage - 40) / 0.2f;

                for (int i = 3; i < 5; i++)
                {
                    StarsTimer[i].Percentage = 0f;
                }

                if ((int)Percentage == 60)
                {
                    RankText = "Captain";
                    RankShortcut = "Cpt.";
                    if (ThisPlayer.Rank != RankText)
                    {
                        GlobalVariables.CurrentPlayer.Rank = RankText;
                        this.Parent.AddChild(UpdateRankWindow);
                        UpdateRankWindow.SetText("You achieved new rank. Your new rank is: " + RankText);
                    }
                }
                else
                {
                    RankText = "Lieutenant";
                    RankShortcut = "Lt.";
                    GrantRank();
                }
            }

            if (Percentage <= 80 && Percentage > 60)
            {
                StarsTimer[3].Percentage = (Percentage - 60) / 0.2f;
                for (int i = 4; i < 5; i++)
                {
                    StarsTimer[i].Percentage = 0f;
                }

                if ((int)Percentage == 80)
                {
                    RankText = "Major";
                    RankShortcut = "Mg.";
                    if (ThisPlayer.Rank != RankText)
                    {
                        GlobalVariables.CurrentPlayer.Rank = RankText;
                        this.Parent.AddChild(UpdateRankWindow);
                        UpdateRankWindow.SetText("You achieved new rank. Your new rank is: " + RankText);
                    }
                }
                else
                {
                    RankText = "Captain";
                    RankShortcut = "Cpt.";
                    GrantRank();
                }
            }

            if (Percentage <= 100 && Percentage > 80)
            {
                StarsTimer[4].Percentage = (Percentage - 80) / 0.2f;

                if ((int)Percentage == 100)
                {
                    RankText = "General";
                    RankShortcut = "Gen.";
                    if (ThisPlayer.Rank != RankText)
                    {
                        GlobalVariables.CurrentPlayer.Rank = RankText;
                        this.Parent.AddChild(UpdateRankWindow);
                        UpdateRankWindow.SetText("You achieved new rank. Your new rank is: " + RankText);
                    }
                }
                else
                {
                    RankText = "Major";
                    RankShortcut = "Mg.";
                    GrantRank();
                }
            }
        }

        /// <summary>
        /// Writes RankText and shows the pop-up only when the rank differs, so repeated calls at
        /// one rank show nothing new.
        /// </summary>
        private void GrantRank()
        {
            if (ThisPlayer.Rank != RankText)
            {
                GlobalVariables.CurrentPlayer.Rank = RankText;
                this.Parent.AddChild(UpdateRankWindow);
                UpdateRankWindow.SetText("You achieved new rank. Your new rank is: " + RankText);
            }
        }

        /// <summary>
        /// Puts the last RankShortcut and a space before the label's text, so "Lt." turns "Name"
        /// into "Lt. Name".
        /// </summary>
        private void UpdateRankLabel(CCLabel label)
        {
            var currentText = label.Text;
            label.Text = RankShortcut + " " + currentText;
        }
    }
}
