/*
 * Draws one row of the battle result table as a CocosSharp node. A header row, created with
 * firstItem true, gets only the three labels with the localized column titles for name, kills and
 * status. Other rows also get a color sprite and a lives bar sized to the game's lives. All
 * children are created in AddedToScene, so UpdateItem works only after the item has been added to
 * a scene; before that the labels are still null.
 */
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    public class BattleTableItem : CCNode
    {
        private CCLabel NameLabel;
        private CCLabel KillsLabel;
        private CCLabel StatusLabel;
        private CCSprite ColorSprite;
        private HealthBar LivesLeftHealthBar;

        private bool FirstItem;
        private BattleGameInfo GameInfo;

        public BattleTableItem(BattleGameInfo gameInfo, bool firstItem = false)
        {
            GameInfo = gameInfo;
            FirstItem = firstItem;
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();
            // Header rows skip the sprite and lives bar, and the status overload of UpdateItem
            // checks the same flag before touching them.
            if (!FirstItem)
            {
                ColorSprite = new CCSprite("images/HDGraphic/PickNumberLabel/dron_farba_big");
                ColorSprite.Position = new CCPoint(-400f, 0f);
                ColorSprite.Scale = 0.25f;
                AddChild(ColorSprite);

                // The bar is built with GameInfo.Lives, so CurrentLives from a status fills it in
                // the same units.
                LivesLeftHealthBar = new HealthBar(GameInfo.Lives);
                LivesLeftHealthBar.Position = new CCPoint(-150f, 0f);
                LivesLeftHealthBar.AnchorPoint = new CCPoint(0f, 0.5f);
                LivesLeftHealthBar.Scale = 0.25f;
                AddChild(LivesLeftHealthBar);
            }

            NameLabel = LabelCreator.CreateLabel(AppResources.Name.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20f, CCTextAlignment.Center);
            NameLabel.AnchorPoint = new CCPoint(0f, 0.5f);
            NameLabel.Position = new CCPoint(-350f, 0f);
            AddChild(NameLabel);

            KillsLabel = LabelCreator.CreateLabel(AppResources.Kills.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20f, CCTextAlignment.Right);
            KillsLabel.AnchorPoint = new CCPoint(0f, 0.5f);
            KillsLabel.Position = new CCPoint(-75f, 0f);
            AddChild(KillsLabel);

            StatusLabel = LabelCreator.CreateLabel(AppResources.Status.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20f, CCTextAlignment.Center);
            StatusLabel.AnchorPoint = new CCPoint(0f, 0.5f);
            StatusLabel.Position = new CCPoint(150f, 0f);
            AddChild(StatusLabel);
        }

        /// <summary>
        /// This writes free text into all three labels; the second argument goes into the kills
        /// column.
        /// </summary>
        public void UpdateItem(string name, string finalTime, string status)
        {
            NameLabel.Text = name;
            KillsLabel.Text = finalTime;
            StatusLabel.Text = status;
        }

        /// <summary>
        /// The header row ignores this call. For other rows, order 2 and name "Red" give the label
        /// "2. Red", and the status shows Alive or Destroyed in upper case.
        /// </summary>
        public void UpdateItem(BattlePlayerStatus playerStatus, int order, int kills = 0)
        {
            if (!FirstItem)
            {
                NameLabel.Text = order + ". " + playerStatus.Name;
                KillsLabel.Text = kills.ToString();
                LivesLeftHealthBar.SetHealth(playerStatus.CurrentLives);
                StatusLabel.Text = playerStatus.Alive ? AppResources.Alive.ToUpper() : AppResources.Destroyed.ToUpper();
                ColorSprite.Color = playerStatus.Color;
            }
        }
    }
}
