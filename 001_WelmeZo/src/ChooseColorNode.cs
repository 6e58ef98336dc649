/*
 * Shows a color picker for the current player, with its sprites added to the node's parent rather
 * than to the node itself, so the node must already have a parent when AddedToScene runs. The
 * first constructor builds a drop button. Clicking it fans eight color circles out into a row;
 * picking one stores the color on the player, sends it to the drone over BLE, redraws the drop
 * background and raises ColorHandler. The second constructor builds a single button that moves to
 * the next of the eight colors on each click. Both modes start from the player's stored color
 * through FindOutDropColorBackground, which also records UserColorName for placing the drop.
 */
using System;
using CocosSharp;

namespace WelmeZo
{
	public class ChooseColorNode : CCNode
	{
		/// <summary>
		/// Starts as cyan (0,255,255), the color at index 4; DoColorStuff and SetColorToAll
		/// overwrite it.
		/// </summary>
		public CCColor3B CurrentColor { get; private set; } = new CCColor3B(0,255,255);
		Button ColorDropButton;
		CCSprite DropBackgroundSprite;

		/// <summary>
		/// One move action per color button, created on the first drop click and added again on
		/// each later click.
		/// </summary>
		CCMoveTo[] ColorMovement;
		/// <summary>
		/// Horizontal gap between fanned-out buttons: button i moves to
		/// StartingPointForColorButtons.X + 60 * i, so purple at index 7 sits 420 points right of
		/// the start.
		/// </summary>
		float Distance = 60;

		CCPoint StartingPointForColorButtons;
		CCPoint ColorDropButtonPosition;

		/// <summary>
		/// The order here sets the indexes shared by ColorButtonsArray, ColorMovement, the handler
		/// wiring in ColorDropClicked and the cases of ChangeColor; index 0 is red and index 7 is
		/// purple.
		/// </summary>
		string[] ColorNamesArray = { "images/FirstLog/circle_red", "images/FirstLog/circle_rose",
			"images/FirstLog/circle_orange", "images/FirstLog/circle_yellow",
			"images/FirstLog/circle_lightblue", "images/FirstLog/circle_green",
			"images/FirstLog/circle_blue","images/FirstLog/circle_purple" };
		/// <summary>
		/// Every slot stays null until the first drop click; ColorDropClicked tests the first slot
		/// to choose between building the buttons and reusing them.
		/// </summary>
		Button[] ColorButtonsArray = new Button[8];
		/// <summary>
		/// Index of the color the single-button mode applies next, kept in 0 to 7.
		/// </summary>
		int ColorChange;
		/// <summary>
		/// Texture path of the player's current color; it is set only as a side effect of
		/// FindOutDropColorBackground and is looked up in ColorNamesArray to place the drop.
		/// </summary>
		string UserColorName;
		/// <summary>
		/// 0 selects the drop-down layout and 1 the single cycling button; only the constructors
		/// set it.
		/// </summary>
		int Type;

		/// <summary>
		/// Drop-down mode: point is where the drop button rests, and the second point is the left
		/// end of the row the color buttons fan out to.
		/// </summary>
		public ChooseColorNode(CCPoint point, CCPoint startingPointForColorButtons)
		{
			Type = 0;
			StartingPointForColorButtons = startingPointForColorButtons;
			ColorDropButtonPosition = point;

		}

		/// <summary>
		/// Single-button mode; StartingPointForColorButtons keeps its default because no row is
		/// used.
		/// </summary>
		public ChooseColorNode(CCPoint point)
		{
			ColorDropButtonPosition = point;
			Type = 1;
			ColorChange = 0;

		}

		/// <summary>
		/// Drawing waits until now because both drawing methods add children to Parent.
		/// </summary>
		protected override void AddedToScene()
		{
			base.AddedToScene();
			switch (Type)
			{
				case 0:
					DrawColorAsset(ColorDropButtonPosition);
					break;
				case 1:
					DrawColorAssetOnOnePlace(ColorDropButtonPosition);
					break;
			}
		}

		void DrawColorAsset(CCPoint point) //starting color of the drop button
		{
			// Requires GlobalVariables.CurrentPlayer to be set; the lookup also records
			// UserColorName for later drop moves.
			DropBackgroundSprite = new CCSprite (FindOutDropColorBackground(GlobalVariables.CurrentPlayer.GetColor()));
			DropBackgroundSprite.Position = point;
			DropBackgroundSprite.Scale = 0.8f;
			this.Parent.AddChild (DropBackgroundSprite, 0);
			ColorDropButton =new Button("images/HDGraphic/Icons/color-check-mark");
			ColorDropButton.Scale = 0.5f;
			ColorDropButton.Position = point;
			this.Parent.AddChild (ColorDropButton, 0);
			// Puts the check mark one level above the background so it draws over the colored
			// circle.
			ColorDropButton.ZOrder = DropBackgroundSprite.ZOrder+1;

			ColorDropButton.Click_ended += ColorDropClicked;


		}

		void DrawColorAssetOnOnePlace(CCPoint point)
		{
			var OnePlaceButton = new Button(FindOutDropColorBackground(GlobalVariables.CurrentPlayer.GetColor()));
	
			OnePlaceButton.Position = point;
			OnePlaceButton.Scale = 0.8f;
			OnePlaceButton.Click_ended += ColorButtonClickEnded;

			this.Parent.AddChild(OnePlaceButton, 0);
			// The node takes the button's size, so anything that measures this node sees the
			// button's footprint.
			this.ContentSize = OnePlaceButton.ContentSize;

		}

		/// <summary>
		/// Applies color ColorChange and then advances it. At 7 the test below wraps it to 0, so
		/// clicks cycle red, rose, ..., purple, red; the first click gives red even though
		/// CurrentColor starts as cyan.
		/// </summary>
		void ColorButtonClickEnded(object sender, EventArgs e)
		{
			
			(sender as Button).Texture = ChangeColor(ColorChange);
			if (ColorChange > 6)
			{
				ColorChange = 0;
			} else
			{
				ColorChange++;
			}

		}

		/// <summary>
		/// Later clicks re-enable the existing buttons and replay their saved moves, while the
		/// first click builds the buttons. In both cases the drop background and check mark slide
		/// to the slot of the player's color, and the drop button stays disabled until a color is
		/// picked.
		/// </summary>
		void ColorDropClicked(object sender, EventArgs e)
		{
			if (ColorButtonsArray[0] != null)
			{
				foreach (Button button in ColorButtonsArray)
				{
					button.Enable();

				}

				for (int i = 0; i < ColorButtonsArray.Length; i++)
				{
					ColorButtonsArray[i].AddAction(ColorMovement[i]);


					// Example: for blue, UserColorName is at index 6, so the drop moves to
					// StartingPointForColorButtons.X + 360.
					int index = Array.IndexOf(ColorNamesArray, UserColorName);
					var DropMovement = new CCMoveTo(0.3f, new CCPoint(StartingPointForColorButtons.X + Distance * index, StartingPointForColorButtons.Y));
					DropBackgroundSprite.AddAction(DropMovement);
					ColorDropButton.AddAction(DropMovement);

				}
			}


			// This runs only on the first click, because the block above ran only when the buttons
			// already existed.
			if (ColorButtonsArray[0] == null) { 

				//Button Figuring out
				ColorMovement = new CCMoveTo[ColorNamesArray.Length];

				for (int i = 0; i < ColorNamesArray.Length; i++)
				{
					
					//Button creating and positioning

					ColorButtonsArray[i] = new Button (ColorNamesArray[i]);


					// The buttons start stacked under the drop button, so their moves spread them
					// out from it.
					ColorButtonsArray[i].Position = ColorDropButton.Position;




					//Buttons movement
					ColorMovement[i] = new CCMoveTo (0.3f, new CCPoint (StartingPointForColorButtons.X + Distance * i, StartingPointForColorButtons.Y));
					//Button adding
					Parent.AddChild (ColorButtonsArray [i], 0);
					//Color assigning
					ColorButtonsArray [i].Name = ColorNamesArray [i];
					ColorButtonsArray [i].Scale = 0.8f;

				}


				// The handler order must match ColorNamesArray: each handler passes RGB values
				// that FindOutDropColorBackground maps back to the texture at the same index.
				ColorButtonsArray[0].Click_ended += RedColorClicked;
				ColorButtonsArray[1].Click_ended += RoseColorClicked;
				ColorButtonsArray[2].Click_ended += OrangeColorClicked;
				ColorButtonsArray[3].Click_ended += YellowColorClicked;
				ColorButtonsArray[4].Click_ended += CyanColorClicked;
				ColorButtonsArray[5].Click_ended += GreenColorClicked;
				ColorButtonsArray[6].Click_ended += BlueColorClicked;
				ColorButtonsArray[7].Click_ended += PurpleColorClicked;
				for (int i = 0; i < ColorButtonsArray.Length; i++)
				{
					ColorButtonsArray[i].AddAction(ColorMovement[i]);


					int index = Array.IndexOf(ColorNamesArray, UserColorName);
					var DropMovement = new CCMoveTo(0.3f, new CCPoint(StartingPointForColorButtons.X + Distance * index, StartingPointForColorButtons.Y));
					DropBackgroundSprite.AddAction(DropMovement);
					ColorDropButton.AddAction(DropMovement);

				}
			}
			// Stays disabled until one of the color handlers enables it again, so the row can't be
			// fanned out a second time while it is showing.
			ColorDropButton.Disable();

		}

		/// <summary>
		/// Returns the texture for the given index and, as a side effect, applies the matching
		/// color to the player, the drone and listeners through SetColorToAll. An index outside 0
		/// to 7 returns the parameterless texture and changes no color.
		/// </summary>
		CCTexture2D ChangeColor(int number)
		{
			CCTexture2D color = new CCTexture2D();
			switch (number)
			{
				case 0:
					color = new CCTexture2D("images/FirstLog/circle_red");
					SetColorToAll (CCColor3B.Red);
					break;
				case 1:
					color = new CCTexture2D("images/FirstLog/circle_rose");
					SetColorToAll (new CCColor3B(255, 0, 255));
					break;
				case 2:
					color = new CCTexture2D("images/FirstLog/circle_orange");
					SetColorToAll (CCColor3B.Orange);
					break;
				case 3:
					color = new CCTexture2D("images/FirstLog/circle_yellow");
					SetColorToAll (CCColor3B.Yellow);
					break;
				case 4:
					color = new CCTexture2D("images/FirstLog/circle_lightblue");
					SetColorToAll (new CCColor3B(0,255,255));
					break;
				case 5:
					color = new CCTexture2D("images/FirstLog/circle_green");
					SetColorToAll (CCColor3B.Green);
					break;
				case 6:
					color = new CCTexture2D("images/FirstLog/circle_blue");
					SetColorToAll (CCColor3B.Blue);
					break;
				case 7:
					color = new CCTexture2D("images/FirstLog/circle_purple");
					SetColorToAll (new CCColor3B(127,0,127));
					break;
				
			}

			return color;

		}

		/// <summary>
		/// Each of the eight handlers applies its fixed RGB, collapses the row back to the drop
		/// point and enables the drop button again.
		/// </summary>
		void RedColorClicked(object sender, EventArgs e)
		{
			DoColorStuff(255, 0, 0);
			HideColorButtons();
			ColorDropButton.Enable();
		}

		void RoseColorClicked(object sender, EventArgs e)
		{
			DoColorStuff(255, 0, 255);
			HideColorButtons();
			ColorDropButton.Enable();
		}

		void OrangeColorClicked(object sender, EventArgs e)
		{
			DoColorStuff(255, 127, 0);
			HideColorButtons();
			ColorDropButton.Enable();
		}

		void YellowColorClicked(object sender, EventArgs e)
		{
			DoColorStuff(255, 255, 0);
			HideColorButtons();
			ColorDropButton.Enable();
		}
		void CyanColorClicked(object sender, EventArgs e)
		{
			DoColorStuff(0, 255, 255);
			HideColorButtons();
			ColorDropButton.Enable();
		}
		void GreenColorClicked(object sender, EventArgs e)
		{
			DoColorStuff(0, 255, 0);
			HideColorButtons();
			ColorDropButton.Enable();
		}
		void BlueColorClicked(object sender, EventArgs e)
		{

			DoColorStuff(0, 0, 255);
			HideColorButtons();
			ColorDropButton.Enable();

		}
		void PurpleColorClicked(object sender, EventArgs e)
		{
			DoColorStuff(127, 0, 127);
			HideColorButtons();
			ColorDropButton.Enable();
		}

		/// <summary>
		/// Matches the color by exact RGB and stores the result in UserColorName; any other triple,
		/// such as (10,20,30), falls back to red. Purple (127,0,127) and orange (255,127,0) must
		/// match the handler values exactly.
		/// </summary>
		public string FindOutDropColorBackground(CCColor3B color)
		{
			if (color.R == 255 && color.G == 0 && color.B == 0)
			{
				UserColorName = "images/FirstLog/circle_red";
			}
			else if (color.R == 255 && color.G == 0 && color.B == 255)
			{
				UserColorName = "images/FirstLog/circle_rose";
			}
			else if (color.R == 255 && color.G == 127 && color.B == 0)
			{
				UserColorName = "images/FirstLog/circle_orange";
			}
			else if (color.R == 255 && color.G == 255 && color.B == 0)
			{
				UserColorName = "images/FirstLog/circle_yellow";
			}
			else if (color.R == 0 && color.G == 255 && color.B == 255)
			{
				UserColorName = "images/FirstLog/circle_lightblue";
			}
			else if (color.R == 0 && color.G == 255 && color.B == 0)
			{
				UserColorName = "images/FirstLog/circle_green";
			}
			else if (color.R == 0 && color.G == 0 && color.B == 255)
			{
				UserColorName = "images/FirstLog/circle_blue";
			}
			else if (color.R == 127 && color.G == 0 && color.B == 127)
			{
				UserColorName = "images/FirstLog/circle_purple";

			}
			else 
			{
				UserColorName = "images/FirstLog/circle_red";
			}
			return UserColorName;
		}

		/// <summary>
		/// Moves every color button back to the drop button's resting point and disables it so
		/// hidden buttons ignore touches; the buttons are kept for reuse.
		/// </summary>
		void HideColorButtons()
		{
			var DropMovement = new CCMoveTo(0.3f, ColorDropButtonPosition);
			foreach (Button button in ColorButtonsArray)
			{
				button.AddAction(DropMovement);
				button.Disable();
			}



		}

		/// <summary>
		/// Broadcasts the color like SetColorToAll and also replaces the drop background. The old
		/// sprite is removed first so only one background stays on the parent.
		/// </summary>
		void DoColorStuff(byte R, byte G, byte B)
		{
			CurrentColor = new CCColor3B(R, G, B);
			GlobalVariables.CurrentPlayer.SetColor(new CCColor3B(R, G, B));
			DroneDevice.SetDroneColor(CurrentColor);
			App.BLEMessage.send_dnb_color();
			DropBackgroundSprite.RemoveFromParent(true);

			// The texture comes from the color read back from the player, not from R, G and B
			// directly.
			DropBackgroundSprite = new CCSprite(FindOutDropColorBackground(GlobalVariables.CurrentPlayer.GetColor()));
			DropBackgroundSprite.Position = ColorDropButtonPosition;
			DropBackgroundSprite.Scale = 0.8f;
			this.Parent.AddChild(DropBackgroundSprite, 0);

			if (ColorHandler != null)
			{
				ColorHandler(this, new ColorEventArgs(GlobalVariables.CurrentPlayer.GetColor()));
			}

		}

		/// <summary>
		/// Used by the single-button mode, which has no drop background to redraw.
		/// </summary>
		void SetColorToAll(CCColor3B color)
		{
			CurrentColor = color;
			GlobalVariables.CurrentPlayer.SetColor(color);
			DroneDevice.SetDroneColor(CurrentColor);
			App.BLEMessage.send_dnb_color();

			if (ColorHandler != null)
			{
				ColorHandler(this, new ColorEventArgs(GlobalVariables.CurrentPlayer.GetColor()));
			}
		}


		/// <summary>
		/// Raised after every color change, carrying the color read back from the player.
		/// </summary>
		public event ColorEventHandler ColorHandler;

	}

	/// <summary>
	/// Carries the newly chosen color to ColorHandler subscribers.
	/// </summary>
	public class ColorEventArgs:EventArgs
	{
		public ColorEventArgs(CCColor3B color)
		{
			Color = color;
		}

		public CCColor3B Color {get;set;}
	}
}
