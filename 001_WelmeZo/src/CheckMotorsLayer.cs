/*
 * Shows a full-screen prompt with a moving background, a localized check-motors message and an OK
 * button, and freezes the rest of the control scene while it is up. AddLayerToTop is the entry
 * point: after a 0.01-second delay it adds one instance to GlobalVariables.IndicatorLayer, unless
 * that layer already holds one. Adding the layer pauses every child of
 * GlobalVariables.ControlCocosSharpScene except TopIndicatorLayer nodes. OK calls PopOut, which
 * resumes those children, detaches the layer and disposes it.
 */
using System;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    public class CheckMotorsLayer : CCLayer, IGameLayerInterface
    {
        CCLabel CheckMotorsLabel;
        FancyButton OkButton;

        public CheckMotorsLayer() : base()
        {
        }

        /// <summary>
        /// Pausing comes last, after the children are in place; the OK button sits 100 units below
        /// the centred label.
        /// </summary>
        protected override void AddedToScene()
        {
            base.AddedToScene();

            MovingBackground moving = new MovingBackground();
            moving.Position = VisibleBoundsWorldspace.Center;
            AddChild(moving);

            CheckMotorsLabel = LabelCreator.CreateLabel(AppResources.CheckYourMotors.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Center);
            CheckMotorsLabel.Position = VisibleBoundsWorldspace.Center;
            AddChild(CheckMotorsLabel);


            OkButton = FancyButton.FancyButtonFactory(FancyButtonType.Wide, FancyButtonVisual.Text, AppResources.Ok.ToUpper());
            OkButton.Position = VisibleBoundsWorldspace.Center - new CCPoint(0, 100);
            OkButton.Click_ended += (sender, e) =>
            {
                PopOut();
            };
            AddChild(OkButton);


            PauseOtherLayers();
        }

        public void PopIn()
        {
        }

        /// <summary>
        /// Resume runs while the layer is still attached; after Dispose the instance must not be
        /// reused.
        /// </summary>
        public void PopOut()
        {
            ResumeOtherLayers();
            RemoveFromParent();
            Dispose();
        }

        public void Reset()
        {
        }

        /// <summary>
        /// Scanning for an existing CheckMotorsLayer means a second call while the prompt is
        /// showing adds nothing.
        /// </summary>
        public static void AddLayerToTop()
        {
            GlobalVariables.IndicatorLayer.ScheduleOnce(obj =>
            {
                if (GlobalVariables.IndicatorLayer != null)
                {
                    if (GlobalVariables.IndicatorLayer.Children != null)
                    {
                        foreach (var node in GlobalVariables.IndicatorLayer.Children)
                        {
                            if (node is CheckMotorsLayer)
                            {
                                return;
                            }
                        }
                    }

                    GlobalVariables.IndicatorLayer.AddChild(new CheckMotorsLayer(), 0);
                    System.Console.WriteLine("adding check motor");
                }

            }, .01f);
        }

        /// <summary>
        /// Both scheduled updates and input listeners are paused, so paused nodes neither update
        /// nor respond to input; TopIndicatorLayer nodes are skipped and keep both.
        /// </summary>
        void PauseOtherLayers()
        {
            if (GlobalVariables.ControlCocosSharpScene.Children != null)
            {
                foreach (var node in GlobalVariables.ControlCocosSharpScene.Children)
                {
                    if (node is TopIndicatorLayer)
                    {
                        continue;
                    }
                    node.Pause();
                    node.PauseListeners(true);
                }
            }
        }

        void ResumeOtherLayers()
        {
            if (GlobalVariables.ControlCocosSharpScene.Children != null)
            {
                foreach (var node in GlobalVariables.ControlCocosSharpScene.Children)
                {
                    if (node is TopIndicatorLayer)
                    {
                        continue;
                    }
                    node.Resume();
                    node.ResumeListeners(true);
                }
            }
        }
    }
}
