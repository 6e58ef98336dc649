/*
 * Menu screen with two options, creating or joining a multiplayer game, each of which replaces the
 * control scene's layers with the matching next screen. When added, it builds its buttons and then
 * pops out every other child of the shared scene so only this screen remains. Back goes to
 * SCCreateLayer when an SCServer exists, and to ChooseModeLayer otherwise.
 */
using System;
using System.Linq;
using CocosSharp;
using Xamarin.Forms;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    public class CreateJoinLayer : BasicLayer
    {
        #region Variables
        Button CreateButton;
        Button JoinButton;

        /// <summary>
        /// Horizontal offset of each button from the centre. It is also passed to DrawOutlines so
        /// the outlines line up with the buttons.
        /// </summary>
        float Distance = 125;

        #endregion

        #region Methods


        private void AddButtons()
        {
            AddBackspaceButton();


            AddHeader("CREATE OR JOIN GAME");

            // Outlines are drawn before the buttons are added, so the buttons are added after
            // them.
            LevelButton.DrawOutlines(this, 2, VisibleBoundsWorldspace, Distance);

            CreateButton = new LevelButton(new CCSprite("MULTIPLAYER GAME/create icon.png"), AppResources.Create.ToUpper());
            CreateButton.Position = new CCPoint(VisibleBoundsWorldspace.MidX - Distance, VisibleBoundsWorldspace.MidY);
            CreateButton.Click_ended += HandleCreateClick;
            AddChild(CreateButton);


            JoinButton = new LevelButton(new CCSprite("MULTIPLAYER GAME/join icon.png"), AppResources.Join.ToUpper());
            JoinButton.Position = new CCPoint(VisibleBoundsWorldspace.MidX + Distance, VisibleBoundsWorldspace.MidY);
            JoinButton.Click_ended += HandleJoinClick;
            AddChild(JoinButton);



        }

        #endregion Methods



        protected override void BackspaceClicked(object sender, EventArgs e)
        {
            // The back target depends on whether a server object is still present.
            if (SCServer.Server != null)
            {
                ReplaceLayer(new SCCreateLayer());
            }
            else
            {
                ReplaceLayer(new ChooseModeLayer());
            }
        }

        void HandleJoinClick(object sender, EventArgs e)
        {
            ReplaceLayer(new NewJoinLayer());
        }
        void HandleCreateClick(object sender, EventArgs e)
        {
            ReplaceLayer(new NewCreateLayer());
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();
            AddButtons();
            PopOutAll();
            AppAnalytics.SetScreenName(null, null);
        }

        void PopOutAll()
        {
            // ToList copies the children first because PopOut can remove layers from the
            // collection being looped over. Every child must implement IGameLayerInterface, since
            // foreach casts each element.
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
    }
}
