using System;
using System.Linq;
using CocosSharp;

namespace WelmeZo
{
    // Starts the game on the view: the one scene with the control screen and the indicator layer that stay in it,
    // the saved players, and the first screen (FirstLogLayer for a new install, IntroLayer otherwise).
    public static class GameController
    {
        /// <summary>
        /// This needs GlobalVariables.CurrentWidth and CurrentHeight to be set already; the aspect
        /// ratio and every screen's layout come from them.
        /// </summary>
        public static void Initialize(CCGameView gameView)
        {
            // A zero height gives an infinite or NaN ratio that matches no entry, so
            // ScreenResolution becomes ResN.
            float aspect = (float)GlobalVariables.CurrentWidth / GlobalVariables.CurrentHeight;
            GlobalVariables.ScreenResolution = ResolutionOf(aspect);
            // The screens lay themselves out in the screen's own pixels (the keyboard and the tutorials use its size).
            gameView.DesignResolution = new CCSize(GlobalVariables.CurrentWidth, GlobalVariables.CurrentHeight);

            // Data.Read may return null. The empty list keeps the lookups below from throwing.
            GlobalVariables.AppUsers = Data.Read();
            if (GlobalVariables.AppUsers == null)
            {
                GlobalVariables.AppUsers = new System.Collections.Generic.List<Player>();
            }
            // The player last marked as playing; a new install plays as a blank player until FirstLogLayer creates one.
            Player lastPlayer = GlobalVariables.AppUsers.LastOrDefault(p => p.WasLast);
            if (lastPlayer == null)
            {
                // With no player marked WasLast, the first saved player plays. So FirstLogLayer
                // appears only when no player is saved at all.
                lastPlayer = GlobalVariables.AppUsers.FirstOrDefault();
            }
            if (lastPlayer == null)
            {
                GlobalVariables.CurrentPlayer = new Player();
            }
            else
            {
                GlobalVariables.CurrentPlayer = lastPlayer;
                Language.CurrentLanguage = lastPlayer.CurrentLanguage;
            }

            var scene = new CCScene(gameView);
            GlobalVariables.ControlCocosSharpScene = scene;
            GlobalVariables.ControlScreenLayer = new GameLayer();
            GlobalVariables.IndicatorLayer = new TopIndicatorLayer();
            scene.AddChild(GlobalVariables.ControlScreenLayer);
            // int.MaxValue keeps the indicator layer above every screen added later.
            scene.AddChild(GlobalVariables.IndicatorLayer, int.MaxValue);
            if (lastPlayer == null)
            {
                // Both screens share z 0 with GameLayer and, being added after it, are drawn over
                // it.
                scene.AddChild(new FirstLogLayer());
            }
            else
            {
                scene.AddChild(new IntroLayer());
            }

            gameView.RunWithScene(scene);
        }

        /// <summary>
        /// This picks the nearest listed ratio, but only within 0.05. For example, 1920×1080 =
        /// 1.778 gives Res16x9, while 2.0 lies 0.1 from 19:10 and gives ResN.
        /// </summary>
        static Resolution ResolutionOf(float aspect)
        {
            Resolution[] resolutions = { Resolution.Res16x9, Resolution.Res4x3, Resolution.Res16x10, Resolution.Res19_5x9, Resolution.Res19x10, Resolution.Res24x10 };
            float[] ratios = { 16f / 9, 4f / 3, 16f / 10, 19.5f / 9, 19f / 10, 24f / 10 };

            int nearest = 0;
            for (int i = 1; i < ratios.Length; i++)
            {
                if (Math.Abs(ratios[i] - aspect) < Math.Abs(ratios[nearest] - aspect))
                {
                    nearest = i;
                }
            }

            if (Math.Abs(ratios[nearest] - aspect) < 0.05f)
            {
                return resolutions[nearest];
            }
            return Resolution.ResN;
        }
    }
}
