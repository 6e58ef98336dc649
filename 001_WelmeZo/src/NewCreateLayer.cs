/*
 * Screen for choosing which multiplayer game to host, race or battle, with a back button to the
 * create-or-join menu. It is a plain CCLayer that implements IGameLayerInterface itself. PopOut
 * removes and disposes it, and ReplaceLayer pops out every other child of the shared control scene
 * before adding the new layer. When added, it builds its buttons and pops out all other layers so
 * only this screen remains.
 */
using System;
using System.Linq;
using CocosSharp;

using Xamarin.Forms;

using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    public class NewCreateLayer : CCLayer, IGameLayerInterface
    {
        #region Fields

        Button BackspaceButton;

        LevelButton BattleButton;
        LevelButton RaceButton;

        /// <summary>
        /// Horizontal offset of each game button from the centre, shared with DrawOutlines.
        /// </summary>
        float Distance = 125;

        #endregion Fields

        #region Constructors

        public NewCreateLayer() : base()
        {
        }

        #endregion Constructors

        #region Methods


        protected override void AddedToScene()
        {
            base.AddedToScene();
            AddButtons();
            PopOutAll();
            AppAnalytics.SetScreenName(null, null);

        }

        void AddButtons()
        {
            BackspaceButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/exit");
            // The back button sits 45 units from the left edge and 55 below the top.
            BackspaceButton.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 45, VisibleBoundsWorldspace.MaxY - 55);
            AddChild(BackspaceButton);
            BackspaceButton.Click_ended += BackspaceClicked;


            LevelButton.DrawOutlines(this, 2, VisibleBoundsWorldspace, Distance);


            RaceButton = new LevelButton(new CCSprite("MULTIPLAYER GAME/raceIcon.png"), AppResources.Race.ToUpper());
            RaceButton.Position = new CCPoint(VisibleBoundsWorldspace.MidX - Distance, VisibleBoundsWorldspace.MidY);
            RaceButton.Click_ended += HandleRaceButtonClick;
            AddChild(RaceButton);

            BattleButton = new LevelButton(new CCSprite("MULTIPLAYER GAME/battleIcon.png"), AppResources.Battle.ToUpper());
            BattleButton.Position = new CCPoint(VisibleBoundsWorldspace.MidX + Distance, VisibleBoundsWorldspace.MidY);
            BattleButton.Click_ended += HandleDroneFightButtonClicked;
            AddChild(BattleButton);


        }

        void BackspaceClicked(object sender, EventArgs e)
        {

            ReplaceLayer(new CreateJoinLayer());
        }

        void HandleDroneFightButtonClicked(object sender, EventArgs e)
        {
            ReplaceLayer(new BattlePreparationServerLayer());
        }

        void HandleRaceButtonClick(object sender, EventArgs e)
        {
            ReplaceLayer(new RacePreparationServerLayer());
        }

        /// <summary>
        /// Nothing needs doing when this screen is shown again.
        /// </summary>
        public void PopIn()
        {

        }

        /// <summary>
        /// Removes the layer and then disposes it, so a popped-out instance is not reused.
        /// </summary>
        public void PopOut()
        {
            RemoveFromParent();
            Dispose();
        }

        public void PopOutAll()
        {

            // The copy via ToList lets PopOut remove children during the loop.
            foreach (IGameLayerInterface layer in GlobalVariables.ControlCocosSharpScene.Children.ToList())
            {
                if (layer == this)
                {
                    continue;
                }
                else
                {
                    layer.PopOut();
                }

            }
        }

        /// <summary>
        /// This screen keeps no state to reset.
        /// </summary>
        public void Reset()
        {

        }

        /// <summary>
        /// Every current child except newlayer is popped out, including this layer when it is one
        /// of the scene's children. The new layer is added only if it is not already a child, so
        /// passing an existing child keeps it without adding it twice.
        /// </summary>
        void ReplaceLayer(CCLayer newlayer)
        {
            foreach (IGameLayerInterface layer in GlobalVariables.ControlCocosSharpScene.Children.ToList())
            {
                if (layer != newlayer)
                    layer.PopOut();
            }

            if (!GlobalVariables.ControlCocosSharpScene.Children.Contains(newlayer))
                GlobalVariables.ControlCocosSharpScene.AddChild(newlayer);
        }

        #endregion Methods

    }
}
