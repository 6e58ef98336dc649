using System;
using System.Linq;
using CocosSharp;

namespace WelmeZo
{
    // Starts the game on the view: the one scene with the control screen and the indicator layer that stay in it,
    // the saved players, and the first screen (FirstLogLayer for a new install, IntroLayer otherwise).
    public static class GameController
    {
        public static void Initialize(CCGameView gameView)
        {
            float aspect = (float)GlobalVariables.CurrentWidth / GlobalVariables.CurrentHeight;
            GlobalVariables.ScreenResolution = ResolutionOf(aspect);
            // The screens lay themselves out in the screen's own pixels (the keyboard and the tutorials use its size).
            gameView.DesignResolution = new CCSize(GlobalVariables.CurrentWidth, GlobalVariables.CurrentHeight);

            GlobalVariables.AppUsers = Data.Read() ?? new System.Collections.Generic.List<Player>();
            // The player last marked as playing; a new install plays as a blank player until FirstLogLayer creates one.
            var lastPlayer = GlobalVariables.AppUsers.LastOrDefault(p => p.WasLast) ?? GlobalVariables.AppUsers.FirstOrDefault();
            GlobalVariables.CurrentPlayer = lastPlayer ?? new Player();
            if (lastPlayer != null)
            {
                Language.CurrentLanguage = lastPlayer.CurrentLanguage;
            }

            var scene = new CCScene(gameView);
            GlobalVariables.ControlCocosSharpScene = scene;
            GlobalVariables.ControlScreenLayer = new GameLayer();
            GlobalVariables.IndicatorLayer = new TopIndicatorLayer();
            scene.AddChild(GlobalVariables.ControlScreenLayer);
            scene.AddChild(GlobalVariables.IndicatorLayer, int.MaxValue);
            if (lastPlayer == null)
            {
                scene.AddChild(new FirstLogLayer());
            }
            else
            {
                scene.AddChild(new IntroLayer());
            }

            gameView.RunWithScene(scene);
        }

        static Resolution ResolutionOf(float aspect)
        {
            var ratios = new[] { (Resolution.Res16x9, 16f / 9), (Resolution.Res4x3, 4f / 3), (Resolution.Res16x10, 16f / 10),
                (Resolution.Res19_5x9, 19.5f / 9), (Resolution.Res19x10, 19f / 10), (Resolution.Res24x10, 24f / 10) };
            var nearest = ratios.OrderBy(r => Math.Abs(r.Item2 - aspect)).First();
            return Math.Abs(nearest.Item2 - aspect) < 0.05f ? nearest.Item1 : Resolution.ResN;
        }
    }
}
