/*
 * Modal, paged tutorial that stacks TutorialScene pages over a dark backdrop with a frame, glow,
 * exit, previous and next buttons. AddedToScene adds every page but shows and runs only the first,
 * then pauses the parent. Next and Previous hide and pause the current page, show and resume its
 * neighbor, and copy that page's ShowFrame. Next on the last page closes the window. Closing
 * resumes the parent, restarts periodic checks on some parent types, and removes and disposes the
 * window.
 */
namespace WelmeZo
{
	using System;
	using CocosSharp;
	using WelmeZo.Localization.Resx;
	using Xamarin.Forms;
	using static CocosSharp.CCTextureCache;

	public class TutorialWindow : CCLayer
	{
		private CCDrawNode DrawNode;

		private TutorialScene[] Scenes;

		/// <summary>
		/// Index of the visible page, 0 to Length - 1 while open; reaching Length closes the
		/// window.
		/// </summary>
		private int SceneIndex;

		private CCSprite Frame;

		private PlayerColorSprite Glow;

		public FancyButton Next { get; private set; }

		public FancyButton Previous { get; private set; }

		public FancyButton BackspaceButton { get; private set; }

		/// <summary>
		/// Frame and Glow are created in AddedToScene, so this property works only after the window
		/// is added.
		/// </summary>
		public bool ShowFrame { get { return this.Frame.Visible; }  set { this.Frame.Visible = value; this.Glow.Visible = value; } }

		public TutorialWindow(TutorialScene[] scenes)
		{
			this.Scenes = scenes;
		}

		protected override void AddedToScene()
		{
			base.AddedToScene();

			DrawNode = new CCDrawNode();
			// Dark rectangle from the origin to 100 points past the visible maximum on each axis.
			DrawNode.DrawRect(new CCRect(0, 0, this.VisibleBoundsWorldspace.MaxX + 100, this.VisibleBoundsWorldspace.MaxY + 100), new CCColor4B(35, 31, 32));
			AddChild(DrawNode);

			this.BackspaceButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/exit");
			this.BackspaceButton.Position = new CCPoint(this.VisibleBoundsWorldspace.MinX + 45, this.VisibleBoundsWorldspace.MaxY - 55);
			this.AddChild(BackspaceButton, 4000);
			this.BackspaceButton.Click_ended += (object sender, EventArgs e) => { this.CloseWindow(); };

			this.Frame = new CCSprite("TUTORIALS/tutorial_frame.png");
			this.Frame.Position = this.VisibleBoundsWorldspace.Center;
			AddChild(Frame, 5);

			this.Glow = new PlayerColorSprite("TUTORIALS/tutorial_glow.png");
			this.Glow.Position = this.VisibleBoundsWorldspace.Center;
			AddChild(Glow, 10);

			this.Previous = FancyButton.FancyButtonFactory(FancyButtonType.Wide, FancyButtonVisual.Icon, "TUTORIALS/Button/previous.png");
			this.Previous.Position = new CCPoint(this.VisibleBoundsWorldspace.Center.X - 150, this.VisibleBoundsWorldspace.MinY + 83);
			this.Previous.Click_ended += HandlePreviousButton;
			this.Previous.Visible = false;
			AddChild(Previous, 100);

			this.Next = FancyButton.FancyButtonFactory(FancyButtonType.Wide, FancyButtonVisual.Icon, "TUTORIALS/Button/next.png");
			this.Next.Position = new CCPoint(this.VisibleBoundsWorldspace.Center.X + 150, this.VisibleBoundsWorldspace.MinY + 83);
			this.Next.Click_ended += HandleNextButton;
			// With a single page, Next shows OK from the start, because HandleNextButton swaps the
			// icon only after moving forward.
			if (Scenes.Length == 1)
			{
				this.Next.ReplaceIcon(new CCSprite("TUTORIALS/Button/OK.png"));
			}
			AddChild(Next, 100);

			this.SceneIndex = 0;


			// Every page is added, but all except the first start hidden and paused.
			for (int i = 0; i < Scenes.Length; i++)
			{
				AddChild(Scenes[i]);
				if (i != 0)
				{
					Scenes[i].Visible = false;
					Scenes[i].Pause();
				}
			}

			this.PauseParentLayer();

			if (GlobalVariables.ScreenResolution == Resolution.Res16x10 || GlobalVariables.ScreenResolution == Resolution.Res19_5x9)
			{
				this.AdjustFor16to9();
			}
		}

		void AdjustFor16to9()
		{
			this.Next.PositionY = 50;
			this.Previous.PositionY = 50;
		}

		private void HandleNextButton(object sender, EventArgs args)
		{
			this.SceneIndex++;

			this.Previous.Visible = this.SceneIndex > 0;

			// With three pages, going from 1 to 2 shows OK, and pressing again reaches 3 and
			// closes the window.
			if (SceneIndex == Scenes.Length - 1)
			{
				this.Next.ReplaceIcon(new CCSprite("TUTORIALS/Button/OK.png"));
			}

			if (SceneIndex == Scenes.Length)
			{
				this.CloseWindow();
			}
			else
			{
				this.Scenes[SceneIndex - 1].Visible = false;
				this.Scenes[SceneIndex - 1].Pause();

				this.Scenes[SceneIndex].Visible = true;
				this.Scenes[SceneIndex].Resume();

				this.ShowFrame = this.Scenes[this.SceneIndex].ShowFrame;
			}
		}

		private void HandlePreviousButton(object sender, EventArgs e)
		{
			// Previous is hidden at index 0, so the index cannot drop below zero.
			this.SceneIndex--;

			this.Previous.Visible = this.SceneIndex > 0;

			// Any step back leaves a later page, so the Next icon returns from OK to next.
			if (SceneIndex < Scenes.Length - 1)
			{
				this.Next.ReplaceIcon(new CCSprite("TUTORIALS/Button/next.png"));
			}

			this.Scenes[SceneIndex + 1].Visible = false;
			this.Scenes[SceneIndex + 1].Pause();

			this.Scenes[SceneIndex].Visible = true;
			this.Scenes[SceneIndex].Resume();

			this.ShowFrame = this.Scenes[this.SceneIndex].ShowFrame;
		}

		private void ScaleDownScene(TutorialScene scene, float scale)
		{
			scene.Scale = scale;
			// Shifts the page by the size it lost; width 1000 at scale 0.8 moves it 200 points
			// right.
			scene.PositionX += scene.ContentSize.Width - scene.ScaledContentSize.Width;
			scene.PositionY += scene.ContentSize.Height - scene.ScaledContentSize.Height;
		}

		private void CloseWindow()
		{
			// Runs before RemoveFromParent, because the parent checks and calls below need Parent,
			// which removal clears.
			this.ResumeParentLayer();

			if (this.Parent is IDroneAcademyReal)
			{
				// Restarts the parent's drone check every 0.4 seconds, or its emergency check
				// every 0.1 seconds.
				this.Parent.Schedule((this.Parent as IDroneAcademyReal).CheckDroneStatus, 0.4f);
			}

			if (this.Parent is DroneAcademyEmergencyButtonHit)
			{
				this.Parent.Schedule((this.Parent as DroneAcademyEmergencyButtonHit).ScheduleEmergencyCheck, 0.1f);
			}

			this.RemoveFromParent(true);
			this.Dispose();
		}

		private void PauseParentLayer()
		{
			// LevelLayer and BaseConquerLayer use their own pause method; any other parent has its
			// updates and its listeners paused.
			if (this.Parent is LevelLayer)
			{
				(this.Parent as LevelLayer).PauseLayer();
				return;
			}

			if (this.Parent is BaseConquerLayer)
			{
				(this.Parent as BaseConquerLayer).PauseLayer();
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

			if (this.Parent is BaseConquerLayer)
			{
				(this.Parent as BaseConquerLayer).ResumeLayer();
				return;
			}

			this.Parent.Resume();
			this.Parent.ResumeListeners(true);
		}

		public void ForceColorChange()
		{
			// Only direct children are checked, so color nodes nested inside pages are not
			// updated.
			foreach (CCNode node in Children)
			{
				if (node is IVariableColor)
				{
					(node as IVariableColor).UpdatePlayerColor();
				}
			}
		}
	}
}
