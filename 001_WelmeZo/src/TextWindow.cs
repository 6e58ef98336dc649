/*
 * Modal message box: when added to a scene it dims the view, shows a label and an OK button, and
 * pauses its parent. OK resumes the parent, restarts the parent's periodic checks where the parent
 * type has them, then removes and disposes the window.
 */
using System;
using CocosSharp;

namespace WelmeZo
{
    public class TextWindow : CCLayer
    {
        private CCLabel TextLabel;
        private string LabelText = "";

        public Button Ok { get; private set; }

        private CCDrawNode DrawNode;

        public TextWindow(string text)
        {
            LabelText = text;
        }

        /// <summary>
        /// The widgets are created here, not in the constructor, so TextLabel is null until the
        /// window is added and SetText must come after AddChild.
        /// </summary>
        protected override void AddedToScene()
        {
            base.AddedToScene();

            DrawNode = new CCDrawNode();
            CCRect rect = new CCRect(0, 0, VisibleBoundsWorldspace.MaxX + 100, VisibleBoundsWorldspace.MaxY + 100);
            DrawNode.DrawRect(rect, new CCColor4B(0, 0, 0, 150));
            this.AddChild(DrawNode);

            Ok = FancyButton.FancyButtonFactory(FancyButtonType.Wide, FancyButtonVisual.Text, WelmeZo.Localization.Resx.AppResources.Ok.ToUpper(), 1.0f);
            Ok.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MidY - 100);
            Ok.Click_ended += HandleOkButton;
            this.AddChild(Ok);

            TextLabel = LabelCreator.CreateLabel(LabelText, "fonts/Montserrat-SemiBold.ttf", 17, CCTextAlignment.Left);
            TextLabel.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MidY + 100);
            this.AddChild(TextLabel);
            // A LevelLayer parent uses its own pause routine; any other parent is paused directly
            // along with its listeners.
            PauseParentLayer();
        }

        public void SetText(String newText)
        {
            LabelText = newText;
            TextLabel.Text = newText;
        }

        private void HandleOkButton(object sender, System.EventArgs args)
        {
            ResumeParentLayer();
            if(this.Parent is IDroneAcademyReal)
            {
                // Re-schedules the parent's drone status check every 0.4 s, or its emergency check
                // every 0.1 s.
                this.Parent.Schedule((Parent as IDroneAcademyReal).CheckDroneStatus, 0.4f);
            }
            if (this.Parent is DroneAcademyEmergencyButtonHit)
            {
                this.Parent.Schedule((this.Parent as DroneAcademyEmergencyButtonHit).ScheduleEmergencyCheck, 0.1f);
            }
            this.RemoveFromParent(true);
            // After OK the window is removed with cleanup and disposed.
            this.Dispose();
        }

        private void PauseParentLayer()
        {
            if(this.Parent is LevelLayer)
            {
                (this.Parent as LevelLayer).PauseLayer();
                return;
            }
            this.Parent.Pause();
            this.Parent.PauseListeners(true);
        }

        private void ResumeParentLayer()
        {
            if (this.Parent is LevelLayer)
            {
                (this.Parent as LevelLayer).ResumeLayer();
                return;
            }
            this.Parent.Resume();
            this.Parent.ResumeListeners(true);
        }
    }
}
