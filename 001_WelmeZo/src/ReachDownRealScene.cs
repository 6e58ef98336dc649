/*
 * Plays the real-drone climb in reverse. Each loop starts the drone 0.7 line heights above the
 * lines and moves it twice that far down, for example from +70 to -70 with 100-unit lines, while
 * the bar goes from 50% to 100%.
 */
using System;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo {
	public class ReachDownRealScene: ReachUpRealScene{
		protected override void AddedToScene() {
			base.AddedToScene();
			Label.Text = AppResources.ReachMinAltitude.ToUpper();
		}

		protected override void Stage0() {
			base.Stage0();		
			Drone.PositionY += Lines.ScaledContentSize.Height * 0.7f;
			//progress bar
			ProgressBar.Percentage = 50f;
		}

		protected override void Stage1(float delta) {
			Drone.AddAction(new CCEaseSineInOut(new CCMoveBy(delta,
				new CCPoint(0, -2 * Lines.ScaledContentSize.Height * 0.7f))));
			//progress bar
			ScheduleOnce(obj => { ProgressBar.Percentage = 100f; }, delta);
		}
	}
}
