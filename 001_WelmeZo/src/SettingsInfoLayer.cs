/*
 * Overlay layer that shows a title and a body text supplied by the caller over a moving
 * background, with an exit button. Adding it pauses the parent and the parent's listeners. The
 * exit button calls PopOut, which resumes them, removes this layer and disposes it.
 */
using System;
using CocosSharp;

namespace WelmeZo
{
	public class SettingsInfoLayer : CCLayer,IGameLayerInterface
	{		
		MovingBackground Background;

		string DescriptionName;
		string Description;

		CCDrawNode DrawingNode;
		CCLabel DescriptionNameLabel;
		CCLabel DescriptionLabel;

		FancyButton BackspaceButton;

		/// <summary>
		/// The strings are only stored here and are read in AddAssets once the layer is on a scene.
		/// Both must be non-null, because ToUpper is called on them.
		/// </summary>
		public SettingsInfoLayer(string descriptionName, string description)
		{
			DescriptionName = descriptionName;
			Description = description;
		}

		protected override void AddedToScene ()
		{
			base.AddedToScene ();

			AddAssets ();
			AddButtons ();

			// The parent is frozen only after the overlay's own nodes exist, and PopOut undoes
			// this before detaching.
			Parent.Pause ();
			Parent.PauseListeners (true);
		}

		void AddAssets ()
		{
			DrawingNode = new CCDrawNode ();

			CCRect backgroundRect = new CCRect (VisibleBoundsWorldspace.MinX - 1000f, VisibleBoundsWorldspace.MinY - 1000f, VisibleBoundsWorldspace.MaxX + 1000f, VisibleBoundsWorldspace.MaxY + 1000f);

			DrawingNode.DrawRect (backgroundRect, CCColor4B.Black);

			Background = new MovingBackground ();
			Background.Position = VisibleBoundsWorldspace.Center;
			AddChild (Background, 0);

			// The title sits 100 above the screen centre and the body text is centred on it; both
			// are shown in upper case.
			DescriptionNameLabel = LabelCreator.CreateLabel (DescriptionName.ToUpper (), "fonts/Montserrat-SemiBold.ttf", 30, CCTextAlignment.Center);
			DescriptionNameLabel.Position = new CCPoint (VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MidY + 100);
			AddChild (DescriptionNameLabel, 0);

			DescriptionLabel = LabelCreator.CreateLabel (Description.ToUpper (), "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Center);
			DescriptionLabel.Position = new CCPoint (VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MidY);
			AddChild (DescriptionLabel, 0);
		}

		void AddButtons ()
		{
			BackspaceButton = FancyButton.FancyButtonFactory (FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/exit", 1);
			BackspaceButton.Position = new CCPoint (VisibleBoundsWorldspace.MinX + 45, VisibleBoundsWorldspace.MaxY - 55);
			BackspaceButton.Click_ended += HandleBackspaceClick;
			AddChild (BackspaceButton, 0);
		}

		void HandleBackspaceClick (object sender, EventArgs e)
		{
			PopOut ();
		}

		public void PopIn(){}

		public void PopOut()
		{	
			// Parent is used before RemoveFromParent detaches this layer, and Dispose runs last.
			Parent.Resume ();
			Parent.ResumeListeners (true);
			RemoveFromParent (true);
			Dispose ();
		}

		public void Reset(){}
	}
}
