/*
 * Shows a short banner that slides down from above the visible area, stays for a set time, slides
 * back up and then removes and disposes itself. GenerateBadgeIndicator waits 0.1 s and then
 * attaches a new banner to the last child of the control scene. AddedToScene builds the visuals
 * and starts the action sequence.
 */
using System;

using CocosSharp;

namespace WelmeZo
{
	public class BadgeEarnedIndicator : CCSprite
	{
		private float Duration;
		private Int32 Index;

		private CCLabel TextLabel;
		private CCDrawNode DrawNode;

		private CCLayer LastLayer;

		public BadgeEarnedIndicator(CCLayer lastLayer, Int32 index, float duration = 1.5f) : base("")
		{
			Index = index;
			Duration = duration;

			LastLayer = lastLayer;
		}

		protected override void AddedToScene()
		{
			base.AddedToScene();

			DrawNode = new CCDrawNode();
			AddChild(DrawNode);

			TextLabel = LabelCreator.CreateLabel("New badge earned!".ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Center);
			TextLabel.Position = new CCPoint(ContentSize.Width / 2, ContentSize.Height - TextLabel.ContentSize.Height * 0.4f);
			AddChild(TextLabel);

			CCRect rect = new CCRect(-200, -230, 400, 430);
			DrawNode.DrawRect(rect, CCColor4B.Black);

			// The banner starts 100 units above the top, so the first move slides it in from off
			// screen.
			this.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MaxY + 100);

			StartHideShow();
		}

		private void StartHideShow()
		{
			//Show label in the middle of the screen
			float showDuration = 0.25f;

			//Show sprite
			CCMoveTo showMoveIntoView = new CCMoveTo(showDuration, new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MaxY - 30));
			CCEaseSineOut easeOutMove = new CCEaseSineOut(showMoveIntoView);

			//Idle
			CCMoveTo idle = new CCMoveTo(Duration, new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MaxY - 30));

			//Hide
			CCMoveTo hideMoveOutOfView = new CCMoveTo(showDuration, new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MaxY + 100));
			CCEaseSineIn easeInMove = new CCEaseSineIn(hideMoveOutOfView);

			//Remove
			CCCallFunc remove = new CCCallFunc(() =>
			{
				RemoveFromParent(true);
				Dispose();
			});

			// The steps run in order: a 0.25 s eased slide to 30 below the top, then a move to
			// that same point lasting Duration that acts as a pause, then the eased slide out,
			// then removal. With the default 1.5 s the banner is gone after 2 s.
			CCSequence sequence = new CCSequence(easeOutMove, idle, easeInMove, remove);

			RunAction(sequence);
		}

		//Call this to add a new badge
		public static void GenerateBadgeIndicator(Int32 index, float duration)
		{
			GlobalVariables.ControlScreenLayer.ScheduleOnce((float obj) =>
			{
				// Uses the last entry in the scene's child list; when the list is null or empty
				// nothing is shown. That child must be a CCLayer, or the cast below throws.
				CCNode temp = GlobalVariables.ControlCocosSharpScene.Children != null && GlobalVariables.ControlCocosSharpScene.ChildrenCount > 0 ? GlobalVariables.ControlCocosSharpScene.Children[GlobalVariables.ControlCocosSharpScene.ChildrenCount - 1] : null;

				if (temp != null)
				{
					BadgeEarnedIndicator badge = new BadgeEarnedIndicator((CCLayer)temp, index, duration);
					// A z-order of 1000000 draws the banner above that layer's other children.
					temp.AddChild(badge, 1000000);
				}
			}, 0.1f);
		}
	}
}
