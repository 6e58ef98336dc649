/*
 * Runs the new-player creation screen in two stages: a Create button with a background, then a
 * name entry step, then an avatar and colour picker. AddedToScene builds the first stage and pops
 * out every other game layer. Create swaps in the name field. Next validates the name, stores it
 * on NewPlayer and brings up the colour picker. Finish completes NewPlayer, appends it to
 * GlobalVariables.AppUsers as the current player, saves, and hands control to an IntroLayer. When
 * saved users exist, a corner button replaces this layer with a LogLayer.
 */
using System;
using CocosSharp;
using System.Text.RegularExpressions;
using System.Linq;

namespace WelmeZo
{
	public class FirstLogLayer : CCLayer, IGameLayerInterface
	{
		#region Assets

		CCSprite BackgroundSprite;
		KeyboardTextField PlayerNameTextField;
		CCDrawNode DrawNode;
		Button NextButton;
		Button FinishButton;
		Button CreateNewPlayerButton;
		Button InfoButton;
		CCLabel InfoLabel;
		ChooseColorNode ChooseColorNode;
		/// <summary>
		/// Created in the constructor and filled in stages: the name in NextButtonClicked, then the
		/// avatar and final colour in FinishButtonClicked.
		/// </summary>
		Player NewPlayer;
		CCSprite AvatarSprite;

		#endregion

		#region Constants

		float FontSize = 40;
		/// <summary>
		/// Duration in seconds shared by every fade and move action on this screen.
		/// </summary>
		float timeToTake = 0.5f;

		#endregion

		public FirstLogLayer()
		{

			NewPlayer = new Player();

		}


		private void AddButtons()
		{
			// The ZOrder of 11 is later overridden by AddAssets, which reorders this button above
			// the background sprite.
			CreateNewPlayerButton = FancyButton.FancyButtonFactory(FancyButtonType.Wide, FancyButtonVisual.Text, Localization.Resx.AppResources.Create.ToUpper(), 1);
            CreateNewPlayerButton.ZOrder = 11;
			CreateNewPlayerButton.Position = new CCPoint(VisibleBoundsWorldspace.MidX + 250f, VisibleBoundsWorldspace.MidY + 60);
			CreateNewPlayerButton.Click_ended += NewPlayerButtonClicked;
			AddChild(CreateNewPlayerButton);
			
			 // The button back to the player list only appears when at least one saved user
			 // exists.
			 if (GlobalVariables.AppUsers != null && GlobalVariables.AppUsers.Count > 0)
            {
                Button pickPlayerButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/exit", 1f);
                pickPlayerButton.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 45f, VisibleBoundsWorldspace.MaxY - 55f);
                pickPlayerButton.Click_ended += delegate (Object sender, EventArgs e)
                {
                    // ReplaceLayer pops out this layer too, because it differs from the new
                    // LogLayer.
                    ReplaceLayer(new LogLayer());
                };
                AddChild(pickPlayerButton, 1000);
            }
         
		}

		private void AddAssets()
		{
			FinishButton = FancyButton.FancyButtonFactory(FancyButtonType.Wide, FancyButtonVisual.Text, Localization.Resx.AppResources.Finish.ToUpper(), 1);
			FinishButton.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MinY + 50f);
			FinishButton.Click_ended += FinishButtonClicked;
			FinishButton.Visible = false;
			FinishButton.Disable();
			AddChild(FinishButton);

			BackgroundSprite = new CCSprite("Background/bgWelcome");
			BackgroundSprite.Scale = 0.5f;
			BackgroundSprite.Position = VisibleBoundsWorldspace.Center;
			BackgroundSprite.ZOrder = 10;
			if (GlobalVariables.ScreenResolution == Resolution.Res16x10)
			{
				BackgroundSprite.Scale = 0.555f;
			}
			AddChild(BackgroundSprite);
			// Requires AddButtons to have run first. It lifts the Create button to 10 + 5 = 15 so
			// it draws over the background at 10.
			ReorderChild(CreateNewPlayerButton, BackgroundSprite.ZOrder + 5);

			// The resource text stores line breaks as a literal backslash-n, which is turned into
			// real newlines here.
			InfoLabel = LabelCreator.CreateLabel(Localization.Resx.AppResources.CreatePlayerNameInfo.Replace("\\n", "\n").ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Center);
			InfoLabel.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MaxY - 100f);
			InfoLabel.Visible = false;
			AddChild(InfoLabel);
		}
		

		public void Reset ()
		{
            
		}

		private void AddNameAssets()
		{
			PlayerNameTextField = new KeyboardTextField(string.Empty, "fonts/Montserrat-SemiBold.ttf", FontSize, 12);
			PlayerNameTextField.Color = CCColor3B.White;
			PlayerNameTextField.Position = new CCPoint(VisibleBoundsWorldspace.MidX -150f, VisibleBoundsWorldspace.MidY + 80f);
			PlayerNameTextField.Text = string.Empty;
			PlayerNameTextField.PlaceHolderText = Localization.Resx.AppResources.SetName;
			PlayerNameTextField.PlaceHolderTextColor = new CCColor4B(200, 200, 200, 200);
			PlayerNameTextField.AutoEdit = true;
			PlayerNameTextField.AnchorPoint = new CCPoint (0, 0.5f);
			AddChild(PlayerNameTextField, 10000000);
			
			// The vertical offset works out to MidY + 35. This places a 400 by 3 white underline
			// below the text field, which sits at MidY + 80.
			CCRect rect = new CCRect(VisibleBoundsWorldspace.MidX - 200f,  VisibleBoundsWorldspace.MidY - 65+100, 400, 3);
			DrawNode = new CCDrawNode ();
			AddChild (DrawNode);
			DrawNode.DrawRect(rect, CCColor4B.White);

			NextButton = FancyButton.FancyButtonFactory (FancyButtonType.Wide, FancyButtonVisual.Text, Localization.Resx.AppResources.Next.ToUpper (), 1);
			NextButton.Position = new CCPoint (VisibleBoundsWorldspace.MidX+350, VisibleBoundsWorldspace.MidY + 50f);
			NextButton.Click_ended += NextButtonClicked;
			AddChild (NextButton);

			InfoButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/info", 1);
			InfoButton.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 80f, VisibleBoundsWorldspace.MaxY - 80f);
			InfoButton.Scale = 0.7f;
			// Each click toggles the hint label between shown and hidden.
			InfoButton.Click_ended += delegate (Object sender, EventArgs e) { InfoLabel.Visible = !InfoLabel.Visible; };
			AddChild(InfoButton);
		}

		void NextButtonClicked(Object sender, EventArgs e)
		{
			// The duplicate check compares Text exactly, so names that differ only in letter case
			// count as different.
			bool busy = false;
			foreach (Player p in GlobalVariables.AppUsers) {
				if (p.Name == PlayerNameTextField.Text) {
					busy = true;
					break;
				}
			}

			string Pattern = "^[a-zA-Z0-9]+$";
			Regex pattern = new Regex(Pattern);
			// An empty string also fails this pattern. For that reason the message chain below
			// tests empty before the character check.
			bool forbiddenCharacter = !pattern.IsMatch(PlayerNameTextField.GetRealText());
			bool tooLong = PlayerNameTextField.GetRealText().Length > 12;
			bool empty = PlayerNameTextField.GetRealText().Length == 0;
			// Empty input is also too short. For example, "ab" passes the pattern but has length
			// 2, which is below 3, so it gets NameTooShort. "a b" fails the pattern and gets
			// ForbiddenChar.
			bool tooShort = PlayerNameTextField.GetRealText().Length < 3;

			// The name "apptest8" skips every check and is accepted even if it is already taken.
			if ((busy || forbiddenCharacter || tooLong || tooShort) && PlayerNameTextField.Text != "apptest8")
			{
				PlayerNameTextField.PlaceHolderTextColor = new CCColor4B(255, 200, 200, 150);
				// Only one message is shown. It is the first failing rule in this order: empty,
				// taken, forbidden, too long, too short. The field is then cleared so the
				// placeholder carries the error.
				if (empty)
				{
					PlayerNameTextField.PlaceHolderText = Localization.Resx.AppResources.EnterName;
				}
				else if (busy)
				{
					PlayerNameTextField.PlaceHolderText = Localization.Resx.AppResources.NameTaken;
				}
				else if (forbiddenCharacter)
				{
					PlayerNameTextField.PlaceHolderText = Localization.Resx.AppResources.ForbiddenChar;
				}
				else if (tooLong)
				{
					PlayerNameTextField.PlaceHolderText = Localization.Resx.AppResources.NameTooLong;
				}
				else if (tooShort)
				{
					PlayerNameTextField.PlaceHolderText = Localization.Resx.AppResources.NameTooShort;
				}
				PlayerNameTextField.Text = string.Empty;
			}
			else
			{
				PlayerNameTextField.EndEdit();
				// The name is copied before the field is hidden. The field object stays alive but
				// invisible.
				NewPlayer.Name = PlayerNameTextField.Text;
				CCFadeOut fadeAction = new CCFadeOut (timeToTake);
				CCMoveTo moveNameAction = new CCMoveTo (timeToTake, new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MidY+150f));
				DrawNode.RemoveFromParent (true);
				NextButton.AddAction ( fadeAction);
				NextButton.Disable();
				NextButton.RemoveFromParent(true);
				PlayerNameTextField.AddAction (moveNameAction);
				PlayerNameTextField.Visible = false;

				AvatarSprite = new CCSprite("images/Log/avatar22.png");
				AvatarSprite.Position = new CCPoint (VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MinY - 200f);
				AddChild (AvatarSprite);
				AvatarSprite.RunAction (new CCMoveTo (timeToTake, new CCPoint (VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MidY)));
                // Any previously selected player is also recoloured to the same cyan used as
                // NewPlayer's default below.
                GlobalVariables.CurrentPlayer?.SetColor(new CCColor3B(0, 255, 255));
				ChooseColorNode = new ChooseColorNode (new CCPoint (VisibleBoundsWorldspace.MidX -175, VisibleBoundsWorldspace.MidY -100), new CCPoint(VisibleBoundsWorldspace.MidX -210,VisibleBoundsWorldspace.MidY-175));
				AddChild (ChooseColorNode);
				NewPlayer.SetColor(new CCColor3B(0, 255, 255)); //Default player color
				// The picker keeps its X position and slides vertically to the screen's middle.
				CCMoveTo moveColorAction = new CCMoveTo (timeToTake, new CCPoint (ChooseColorNode.PositionX, VisibleBoundsWorldspace.MidY));
				ChooseColorNode.AddAction (moveColorAction);
				FinishButton.Visible = true;
				FinishButton.Enable();
				this.InfoLabel.RemoveFromParent(true);
				InfoButton.RemoveFromParent(true);
				if (NewPlayer.Name == "apptest8") {
					// For this name, the last regular level gets a score of 1, and every AR and
					// regular level is unlocked.
					NewPlayer.PlayerLevels.Levels[NewPlayer.PlayerLevels.LevelCount - 1].SetScore(1);
					foreach (Level level in NewPlayer.ARLevels.Levels)
					{
						level.Unlock();
					}
					foreach (Level level in NewPlayer.PlayerLevels.Levels)
					{
						level.Unlock();
					}
				}
			}
		}

		void NewPlayerButtonClicked(Object sender, EventArgs e)
		{
			
			// AddNameAssets must run before the fade-ins, because it creates DrawNode, NextButton
			// and PlayerNameTextField.
			AddNameAssets ();
			CreateNewPlayerButton.Disable();
			CreateNewPlayerButton.RemoveFromParent (true);
			BackgroundSprite.RemoveFromParent (true);
			CCFadeIn fadeInAction = new CCFadeIn (timeToTake);
			// A single CCFadeIn instance is handed to all three nodes.
			DrawNode.AddAction (fadeInAction);
			NextButton.AddAction (fadeInAction);
			PlayerNameTextField.AddAction (fadeInAction);
		}

		void FinishButtonClicked(Object sender, EventArgs e)
		{
			NewPlayer.Avatar = "images/Log/avatar22";
			// The colour picked in ChooseColorNode replaces the cyan default set in
			// NextButtonClicked.
			NewPlayer.SetColor (ChooseColorNode.CurrentColor);
            NewPlayer.WasLast = true;
            // The outgoing current player's trick buttons are reset before the current player
            // switches.
            GlobalVariables.CurrentPlayer?.ResetTrickButtons();
			GlobalVariables.AppUsers.Add (NewPlayer);
			// The last element is the NewPlayer just appended, so the new player becomes current.
			GlobalVariables.CurrentPlayer = GlobalVariables.AppUsers [GlobalVariables.AppUsers.Count - 1];
            GlobalVariables.CurrentPlayer.SetupTrickButtons();
			GlobalVariables.ControlScreenLayer.UpdatePlayerColor ();
            // Persists the updated user list, which now includes the new player.
            Data.Write ();
			RemoveFromParent(true);
			Dispose();
            // The IntroLayer is added at z-order 0 on the shared scene, after this layer has
            // removed and disposed itself.
            GlobalVariables.ControlCocosSharpScene.AddChild(new IntroLayer(),0);
		}

		protected override void AddedToScene()
		{
			base.AddedToScene();
			AddButtons();
			AddAssets ();
			// Popping out all other layers comes last, after this layer's own nodes are built.
			PopIn ();
			PopOutAll();
            
		}

		public void PopIn()
		{
			
		}

		public void PopOut()
		{
			// Detaches the layer with cleanup and then disposes it, so the instance is not reused
			// afterwards.
			RemoveFromParent(true);
			Dispose();
		}

		public void PopOutAll()
		{
			// ToList takes a snapshot, so layers removing themselves from the scene during PopOut
			// do not alter the sequence being looped over.
			foreach (IGameLayerInterface child in GlobalVariables.ControlCocosSharpScene.Children.OfType<IGameLayerInterface>().ToList())
			{
				if (child != this)
				{
					child.PopOut();
				}
			}
		}

		void ReplaceLayer(CCLayer newLayer)
		{
			foreach (IGameLayerInterface child in GlobalVariables.ControlCocosSharpScene.Children.OfType<IGameLayerInterface>().ToList())
			{
				if (child != newLayer)
				{
					child.PopOut();
				}
			}
			// The new layer is added only if it is not already a child, which prevents adding it
			// twice.
			if (!GlobalVariables.ControlCocosSharpScene.Children.Contains(newLayer))
			{
				GlobalVariables.ControlCocosSharpScene.AddChild(newLayer);
			}
		}
	}
}
