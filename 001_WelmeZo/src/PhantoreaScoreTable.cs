/*
 * The constructor records the score at once, while AddedToScene builds the visuals, which need
 * VisibleBoundsWorldspace and so wait until the node is in a scene. NewBestScore links the two
 * steps: it decides whether the player is saved and whether the player's row blinks. Rows come
 * from the database sorted by score; the first five are listed, each boxed by separator lines, and
 * a lower-ranked current player gets an extra row below them.
 */
using System.Collections.Generic;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    /// <summary>
    /// The table at the end of Phantorea Quest: the game's score and the best scores of the current player's
    /// PhantoreaScoreDatabase. The score is added to that database (created on the player's first game) and the
    /// player is saved when it is a new best. Like the rest of the Phantorea screen the table is turned by 90 degrees.
    /// </summary>
    public class PhantoreaScoreTable : CCNode
    {
        const int ShownScores = 5;
        const float RowHeight = 50;
        const float HalfTableWidth = 250;

        /// <summary>
        /// Kept for the score label and for the blink check, which needs a score above zero.
        /// </summary>
        private int Score;
        private bool NewBestScore;

        private CCDrawNode BackgroundDrawNode;
        private CCNode Table;
        private CCDrawNode LineDrawNode;
        private CCLabel ScoreLabel;
        private CCLabel TableNameLabel;

        public PhantoreaScoreTable(int score)
        {
            Score = score;

            Player player = GlobalVariables.CurrentPlayer;
            // Created here on the player's first game, so TryAddScore below always has a database
            // to write to.
            if (player.PhantoneraScoreDatabase == null)
            {
                player.PhantoneraScoreDatabase = new PhantoreaScoreDatabase();
            }

            // Saving happens only for a new best score; any other score is left out of the saved
            // data.
            NewBestScore = player.PhantoneraScoreDatabase.TryAddScore(player, score);
            if (NewBestScore)
            {
                Data.Write();
            }
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            BackgroundDrawNode = new CCDrawNode();
            // Covers the whole visible area so the screen behind is darkened.
            BackgroundDrawNode.DrawRect(VisibleBoundsWorldspace, new CCColor4B(0, 0, 0, 220));
            AddChild(BackgroundDrawNode);

            // The table is laid out upright, then turned with the screen: its height is the screen's width
            Table = new CCNode();
            Table.Position = VisibleBoundsWorldspace.Center;
            // In CocosSharp a positive rotation turns the node clockwise.
            Table.Rotation = 90;
            AddChild(Table);

            // After the turn the table's vertical axis runs along the screen's width, so half that
            // width is its top edge; the labels below are placed 200 and 320 under it.
            float top = VisibleBoundsWorldspace.Size.Width / 2;

            LineDrawNode = new CCDrawNode();
            Table.AddChild(LineDrawNode);

            ScoreLabel = LabelCreator.CreateLabel(AppResources.YourScoreIs.ToUpper() + " " + Score, "fonts/Montserrat-SemiBold.ttf", 45, CCTextAlignment.Center);
            ScoreLabel.Position = new CCPoint(0, top - 200);
            Table.AddChild(ScoreLabel, 100);

            TableNameLabel = LabelCreator.CreateLabel(AppResources.HighScore.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Center);
            TableNameLabel.Position = new CCPoint(0, top - 320);
            Table.AddChild(TableNameLabel, 100);

            // The first row's centre sits one row height under the table name.
            AddScoreRows(TableNameLabel.PositionY - RowHeight);

            GlobalVariables.AudioEngine.PlaySound("resultTable.mp3");
        }

        private void AddScoreRows(float posY)
        {
            Player player = GlobalVariables.CurrentPlayer;
            // If the current player is not in the list, FindIndex gives -1, so no row is
            // highlighted and no extra row is added.
            List<KeyValuePair<Player, int>> scores = player.PhantoneraScoreDatabase.playersSortedByScore(0);
            int playerIndex = scores.FindIndex(item => item.Key == player);

            // One line half a row above the first row, then one under each row, boxes every row.
            DrawLine(posY + RowHeight / 2);
            // Stops at five rows or at the end of the list, whichever comes first.
            for (int i = 0; i < scores.Count && i < ShownScores; i++)
            {
                AddRow(i + 1, scores[i], posY, i == playerIndex);
                DrawLine(posY - RowHeight / 2);
                posY -= RowHeight;
            }

            // The player's own best, when it is not among the best ones
            if (playerIndex >= ShownScores)
            {
                // A half-row gap separates the extra row; index 7, for example, is shown as "8."
                // below the five best.
                posY -= RowHeight / 2;
                AddRow(playerIndex + 1, scores[playerIndex], posY, true);
                DrawLine(posY - RowHeight / 2);
            }
        }

        private void AddRow(int order, KeyValuePair<Player, int> score, float posY, bool currentPlayer)
        {
            CCNode row = new CCNode();
            row.Position = new CCPoint(0, posY);
            Table.AddChild(row, 100);

            CCSprite colorSprite = new CCSprite("images/HDGraphic/PickNumberLabel/dron_farba_big");
            colorSprite.Position = new CCPoint(-HalfTableWidth + 20, 0);
            colorSprite.Scale = 0.25f;
            colorSprite.Color = score.Key.GetColor();
            row.AddChild(colorSprite);

            CCLabel nameLabel = LabelCreator.CreateLabel(order + ". " + score.Key.Name, "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Left);
            // Names start near the left edge and scores end at HalfTableWidth, so the columns span
            // 250 units each way from the centre.
            nameLabel.AnchorPoint = new CCPoint(0, 0.5f);
            nameLabel.Position = new CCPoint(-HalfTableWidth + 60, 0);
            row.AddChild(nameLabel);

            CCLabel scoreLabel = LabelCreator.CreateLabel(score.Value.ToString(), "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Right);
            scoreLabel.AnchorPoint = new CCPoint(1, 0.5f);
            scoreLabel.Position = new CCPoint(HalfTableWidth, 0);
            row.AddChild(scoreLabel);

            if (currentPlayer)
            {
                nameLabel.Color = CCColor3B.Yellow;
                scoreLabel.Color = CCColor3B.Yellow;

                // A new best score blinks
                if (NewBestScore && Score > 0)
                {
                    nameLabel.RepeatForever(new CCFadeOut(0.5f), new CCFadeIn(0.5f));
                    scoreLabel.RepeatForever(new CCFadeOut(0.5f), new CCFadeIn(0.5f));
                }
            }
        }

        private void DrawLine(float posY)
        {
            // Lines reach 20 units past each column edge.
            CCPoint lineBegin = new CCPoint(-HalfTableWidth - 20, posY);
            CCPoint lineEnd = new CCPoint(HalfTableWidth + 20, posY);
            LineDrawNode.DrawLine(lineBegin, lineEnd, 1, new CCColor4B(65, 66, 71, 255), CCLineCap.Butt);
        }
    }
}
