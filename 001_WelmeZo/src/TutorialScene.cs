/*
 * Base node for tutorial steps: it puts a centred, shaded caption near the bottom of the screen,
 * above all its other children, and shrinks the caption shortly afterwards if it is too wide.
 * ShowFrame starts true and only subclasses can change it.
 */
using CocosSharp;

namespace WelmeZo
{
    public class TutorialScene : CCNode
    {
        public bool ShowFrame { get; protected set; } = true;

        float MaxWidth = 900;

        protected CCSize Bounds;
        protected ShadedLabel Label;

        public TutorialScene()
        {
            Bounds = new CCSize((float)GlobalVariables.CurrentWidth, (float)GlobalVariables.CurrentHeight);

            Label = new ShadedLabel("", "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Center);
            Label.Position = new CCPoint(Bounds.Center.X, 160);
            AddChild(Label, int.MaxValue);

            // Wide screens lower the caption to y = 126 and allow 1000 units of width instead of
            // 900.
            if (GlobalVariables.ScreenResolution == Resolution.Res16x9 || GlobalVariables.ScreenResolution == Resolution.Res16x10)
            {
                Label.PositionY = 126;
                MaxWidth = 1000;
            }

            // The check runs 0.01 s later, so text set by a subclass constructor is measured too.
            ScheduleOnce(Rescale, 0.01f);
        }

        void Rescale(float delta)
        {
            if (Label.RealSize.Width > MaxWidth)
            {
                // Shrinks the caption uniformly to fit, for example a 1200-wide caption with a 900
                // limit gets scale 0.75.
                Label.Scale = MaxWidth / Label.RealSize.Width;
            }
        }
    }
}
