/*
 * Shows the emergency-stop gesture as a two-frame flip book: both frames sit at one spot on a
 * ground line, and a 0.4 second timer switches which one is visible, under a label telling the
 * player to shake the device.
 */
namespace WelmeZo
{
	using CocosSharp;
	using WelmeZo.Localization.Resx;
	using Xamarin.Forms;

	public class EmergencyStopScene : TutorialScene
	{
		protected CCSprite Down;
		protected CCSprite Up;
		protected CCSprite GroundLine;

		private bool frame;

		public EmergencyStopScene()
		{
			this.Down = new CCSprite("TUTORIALS/ACADEMY 1/Emergency stop 1.png");
			this.Up = new CCSprite("TUTORIALS/ACADEMY 1/Emergency stop 2.png");
		}

		protected override void AddedToScene()
		{
			this.GroundLine = new CCSprite("TUTORIALS/ground line.png");
			this.GroundLine.Position = new CCPoint(this.Bounds.Center.X, 200);
			if(GlobalVariables.ScreenResolution == Resolution.Res16x10 || GlobalVariables.ScreenResolution == Resolution.Res19_5x9){
				this.GroundLine.PositionY -= 35;
			}
			AddChild(this.GroundLine);

			// Both frames share a bottom-left anchor on the ground line, so they overlap exactly
			// and only visibility changes.
			this.Down.Position = new CCPoint(this.Bounds.Center.X - 150, this.GroundLine.PositionY);
			this.Down.AnchorPoint = new CCPoint(0, 0);
			this.Up.Position = new CCPoint(this.Bounds.Center.X - 150, this.GroundLine.PositionY);
			this.Up.AnchorPoint = new CCPoint(0, 0);

			AddChild(this.Down);
			AddChild(this.Up);

			this.Down.Visible = !frame;
			this.Up.Visible = frame;

			// Each tick flips the flag and leaves exactly one of the two frames visible.
			this.Schedule((obj) =>
			{
				this.frame = !this.frame;
				this.Down.Visible = this.frame;
				this.Up.Visible = !this.frame;
			}, 0.4f);

			this.Label.Text = AppResources.ShakeDeviceEmergency.ToUpper();
		}
	}
}
