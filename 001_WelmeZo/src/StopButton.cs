/*
 * Button that draws five stacked images. The first is passed to the base, and the other four are
 * added as centred children when the button reaches a scene. The button then places itself at
 * bottom centre, 72 above the visible bottom edge. Disable and Enable also dim the children to
 * opacity 100 or restore them to 255, but only while ForibidenAction is false.
 */
using CocosSharp;

namespace WelmeZo
{
	public class StopButton:Button
	{
		/// <summary>
		/// Callers can swap the first image, but the other four are fixed paths.
		/// </summary>
		public StopButton (string file = "STOP BUTTON/stop_button1.png"):base(file)
		{
		}

		protected override void AddedToScene ()
		{
			base.AddedToScene ();

			CCSprite SecondSprite = new CCSprite ("STOP BUTTON/stop_button2.png");
			CCSprite ThirdSprite = new CCSprite ("STOP BUTTON/stop_button3.png");
			CCSprite FourthSprite = new CCSprite ("STOP BUTTON/stop_button4.png");
			CCSprite FifthSprite = new CCSprite ("STOP BUTTON/stop_button5.png");

			// Child positions are relative to the button, so ContentSize.Center lays each image
			// over the middle of the base image.
			SecondSprite.Position = ContentSize.Center;
			ThirdSprite.Position = ContentSize.Center;
			FourthSprite.Position = ContentSize.Center;
			FifthSprite.Position = ContentSize.Center;

			AddChild (SecondSprite);
			AddChild (ThirdSprite);
			AddChild (FourthSprite);
			AddChild (FifthSprite);

			this.Position = new CCPoint (VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MinY + 72);
		}

		public override void Disable ()
		{
			base.Disable ();

			// The opacity change is skipped while ForibidenAction is set; Children is checked
			// first because it may be null when nothing has been added.
			if (!ForibidenAction) {
				if (Children != null) {
					foreach (var s in this.Children) {
						s.Opacity = 100;
					}
				}

			}
		}

		public override void Enable ()
		{
			base.Enable ();

			// Same guard as Disable, restoring full opacity 255 to every child.
			if (!ForibidenAction) {
				if (Children != null) {
					foreach (var s in this.Children) {
						s.Opacity = 255;
					}
				}
			}
		}
	}
}
