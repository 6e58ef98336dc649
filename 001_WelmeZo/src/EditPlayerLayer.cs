/*
 * Builds and runs the player profile screen: avatar, name, credit balance, drone firmware version,
 * a column of colour swatches and buttons for settings, info, logout, badges, firmware update and
 * done. The constructor sends a drone query and loads the colour table, then AddedToScene creates
 * every node, wires the buttons and lays them out for the current screen ratio. A one-second
 * scheduled callback keeps the firmware label current and sends the query again each time. Picking
 * a swatch updates the player, the drone and every tinted element at once. Leaving the screen goes
 * through ReplaceLayer, which pops out every layer in the shared scene, including this one.
 */
using System;
using System.Collections.Generic;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
	public class EditPlayerLayer : CCLayer, IGameLayerInterface
	{
		CCLabel MyProfileLabel;
		FancyButton SettingsButton;
		FancyButton DoneButton;
		FancyButton InfoButton;
		FancyButton LogoutButton;
		FancyButton BadgesButton;
		FancyButton UpgradeFirmwareButton;
		CCLabel DroneFirmwareVersionLabel;
		CCLabel NameLabel;
		CCLabel PlayerNameLabel;
		CCLabel CreditsLabel;
		CCLabel CurrencyLabel;
		CCSprite CurrencyLogo;
		CCSprite BackgroundOutline;
		CCSprite LineSprite;
		CCSprite AvatarBackground;
		CCSprite AvatarGlow;
		CCSprite AvatarSprite;
		CCLabel LogoutLabel;
		CCLabel BadgesLabel;
		CCLabel AppVersionLabel;
		/// <summary>
		/// Keys are the colours shown on the swatches and stored on the player; values are what
		/// HandleColorButtonClick sends to the drone for that key.
		/// </summary>
		Dictionary<CCColor3B, CCColor3B> ColorDictionary;
		List<Button> ColorButtonList = new List<Button>();
		public EditPlayerLayer() : base()
		{
			// Sends the query before any label exists, so a reply may already be in MwGui by the
			// time AddAssets reads the firmware version.
			App.BLEMessage.MSPquery(179);
			ColorDictionary = MultiplayerHelper.GenerateAppToRealColorDictionary();
		}

		protected override void AddedToScene()
		{
			base.AddedToScene();

			// Order matters: RepositionElements positions nodes that the three earlier calls
			// create, so calling it first would hit null fields.
			AddAssets();
			AddButtons();
			AddColorButtons();
			RepositionElements();
		}

		private void AddAssets()
		{
			BackgroundOutline = new CCSprite("PROFILE/profile_outline.png");
            BackgroundOutline.Position = VisibleBoundsWorldspace.Center;
            BackgroundOutline.Color = GlobalVariables.CurrentPlayer.GetColor();
            AddChild(BackgroundOutline);

			MyProfileLabel = LabelCreator.CreateLabel(AppResources.MyProfile.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 45, CCTextAlignment.Center);
            MyProfileLabel.Position = new CCPoint(VisibleBoundsWorldspace.MinX+350,VisibleBoundsWorldspace.MaxY-60);
			AddChild(MyProfileLabel);

			LineSprite = new CCSprite("PROFILE/line.png");
            LineSprite.Color = GlobalVariables.CurrentPlayer.GetColor();
            AddChild(LineSprite);

			// Only its position is used in RepositionElements, as the shared centre for the glow
			// and the avatar.
			AvatarBackground = new CCSprite("images/APKA DATA/MY PROFILE/podklad-pod-profile-fotku.png");
			AvatarGlow = new CCSprite("images/Log/AvatarGlow.png");
            AvatarGlow.Scale = 0.9f;
			AvatarGlow.Color = GlobalVariables.CurrentPlayer.GetColor();
            AddChild(AvatarGlow);
			AvatarSprite = new CCSprite(GlobalVariables.CurrentPlayer.Avatar);
            AvatarSprite.Scale = 0.9f;
			AddChild(AvatarSprite);

			NameLabel = LabelCreator.CreateLabel(AppResources.Name.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Center);
			NameLabel.AnchorPoint = new CCPoint(0, 0.5f);
			AddChild(NameLabel);
			PlayerNameLabel = LabelCreator.CreateLabel(GlobalVariables.CurrentPlayer.Name, "fonts/Montserrat-SemiBold.ttf", 30, CCTextAlignment.Center);
			PlayerNameLabel.AnchorPoint = new CCPoint(0, 0.5f);
			AddChild(PlayerNameLabel);

			DroneFirmwareVersionLabel = LabelCreator.CreateLabel(AppResources.DroneFWVersion.ToUpper()+"\n"+Helpers.GetVersion(App.BLEMessage.MwGui.FirmwareVersion), "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Left);
			DroneFirmwareVersionLabel.IgnoreAnchorPointForPosition = true;
            DroneFirmwareVersionLabel.Position = VisibleBoundsWorldspace.Center;
			AddChild(DroneFirmwareVersionLabel);

			CreditsLabel = LabelCreator.CreateLabel(AppResources.Credits.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Center);
			CreditsLabel.AnchorPoint = new CCPoint(0, 0.5f);
			AddChild(CreditsLabel);
            CurrencyLabel = LabelCreator.CreateLabel(GlobalVariables.CurrentPlayer.PlayerMissionSystem.Currency.ToString(), "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Left);
			CurrencyLabel.AnchorPoint = new CCPoint(0, 0.5f);
			AddChild(CurrencyLabel);
			CurrencyLogo = new CCSprite("images/MissionSystemImages/CurrencyLogo.png");
			CurrencyLogo.Scale = 0.15f;
			AddChild(CurrencyLogo);
			// Spins the coin logo one full turn every two seconds for as long as the layer lives.
			CurrencyLogo.RepeatForever(new CCRotateBy(2f, 360f));

			LogoutLabel = LabelCreator.CreateLabel(AppResources.LogOut.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Center);
			AddChild(LogoutLabel);
			// Scales the label so its width is 121 units whatever the translated text length, e.g.
			// a 242-wide label gets scale 0.5.
			LogoutLabel.Scale = 121f / LogoutLabel.ContentSize.Width;
			BadgesLabel = LabelCreator.CreateLabel(AppResources.Badges.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Left);
			BadgesLabel.AnchorPoint = new CCPoint(0, 1);
			AddChild(BadgesLabel);

			AppVersionLabel = LabelCreator.CreateLabel("Version "+AppVersion.Version+" Build "+AppVersion.Build, "fonts/Montserrat-SemiBold.ttf", 15, CCTextAlignment.Left);
			AppVersionLabel.AnchorPoint = new CCPoint(0, 0.5f);
			AppVersionLabel.Position = new CCPoint(VisibleBoundsWorldspace.MinX, VisibleBoundsWorldspace.MinY+10);
			AddChild(AppVersionLabel);

			// Runs once per second: shows whatever firmware version the last reply stored, then
			// sends the query again, so a new reply appears on the next tick at the latest.
			Schedule(delta => 
			{
				if(DroneFirmwareVersionLabel!=null)
				{
					DroneFirmwareVersionLabel.Text = AppResources.DroneFWVersion.ToUpper() + "\n" + Helpers.GetVersion(App.BLEMessage.MwGui.FirmwareVersion);
					App.BLEMessage.MSPquery(179);
				}
			}, 1);
		}

		private void AddButtons()
		{
			DoneButton = FancyButton.FancyButtonFactory(FancyButtonType.Wide, FancyButtonVisual.Text, AppResources.Done.ToUpper());
            DoneButton.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MinY + 45);
			DoneButton.Click_ended += DoneClicked;
			AddChild(DoneButton);
			SettingsButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/settings.png");
            SettingsButton.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 45, VisibleBoundsWorldspace.MaxY - 50);
			SettingsButton.Click_ended += SettingsClicked;
			AddChild(SettingsButton);
			InfoButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/info.png");
			InfoButton.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 140, VisibleBoundsWorldspace.MaxY - 50);
			InfoButton.Click_ended += InfoButtonClicked;
			AddChild(InfoButton);
			LogoutButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/log out.png");
			LogoutButton.Click_ended += HandleLogoutClick;
			AddChild(LogoutButton);

			BadgesButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/badges.png");
			BadgesButton.Click_ended += HandleBadgesClick;
			AddChild(BadgesButton);
			BadgesButton.DisableColorEffect();

			UpgradeFirmwareButton = FancyButton.FancyButtonFactory(FancyButtonType.Wide, FancyButtonVisual.Text, AppResources.Update.ToUpper());
            UpgradeFirmwareButton.Scale = 0.75f;
            // Each click adds a new upgrade overlay at z-order 1000, above this layer's own
            // children.
            UpgradeFirmwareButton.Click_ended += (s,e) => { AddChild(new UpgradeFirmwareLayer(false), 1000); };
			AddChild(UpgradeFirmwareButton);
		}

		private void AddColorButtons()
		{
			// Copies the keys into a list so they can be read by index; the buttons follow the
			// dictionary's key order.
			List<CCColor3B> colorKeys = new List<CCColor3B>(ColorDictionary.Keys);
            // The loop stops at Count - 1, so every key but the last gets a swatch, e.g. 8 keys
            // give 7 buttons.
            for (int i = 0; i < colorKeys.Count - 1; i++)
			{
				Button button = new Button("PROFILE/color_rectangle.png");
				// Right-middle anchor lets RepositionElements place every swatch at MaxX, flush
				// with the right edge.
				button.AnchorPoint = new CCPoint(1, 0.5f);
				button.Color = colorKeys[i];
				button.ButtonOriginColor = colorKeys[i];
				button.Click_ended += HandleColorButtonClick;
				AddChild(button);
				ColorButtonList.Add(button);
			}
		}

		/// <summary>
		/// The swatch's current Color is the lookup key, so it must still equal a dictionary key;
		/// otherwise the indexer throws KeyNotFoundException. Outlines and tinted sprites are
		/// updated by hand because they took the player colour only at creation.
		/// </summary>
		private void HandleColorButtonClick(object sender, EventArgs e)
		{
			Button button = sender as Button;
			CCColor3B color = button.Color;
			GlobalVariables.CurrentPlayer.SetColor(color);
			DroneDevice.SetDroneColor(ColorDictionary[color]);
			SettingsButton.ForceOutlineColorChange();
			InfoButton.ForceOutlineColorChange();
			LogoutButton.ForceOutlineColorChange();
			DoneButton.ForceOutlineColorChange();
			BackgroundOutline.Color = color;
			AvatarGlow.Color = color;
			LineSprite.Color = color;
			BadgesButton.ForceOutlineColorChange();
			UpgradeFirmwareButton.ForceOutlineColorChange();
		}

		/// <summary>
		/// Shows the login layer first, then drops the Bluetooth link; ReplaceLayer also pops out
		/// and disposes this layer.
		/// </summary>
		private void HandleLogoutClick(object sender, EventArgs e)
		{
			ReplaceLayer(new LogLayer());
            App.BluetoothLE.DisconnectDevice();
		}

		/// <summary>
		/// Badges only show a message and speak it; nothing else is opened.
		/// </summary>
		private void HandleBadgesClick(object sender, EventArgs e)
		{
			MessageIndicator.GenerateMessageIndicator(AppResources.ComingSoon.ToUpper());
			Speaker.speak(AppResources.ComingSoon);
		}

		/// <summary>
		/// Places nodes by screen ratio: 4x3 gets its own offsets and smaller art; every other
		/// ratio shares one layout, with extra shifts for 16x10.
		/// </summary>
		private void RepositionElements()
		{
			if (GlobalVariables.ScreenResolution == Resolution.Res4x3)
			{
				// Glow and avatar are centred on this point so they stay stacked.
				AvatarBackground.Position = new CCPoint(VisibleBoundsWorldspace.MinX+140, VisibleBoundsWorldspace.MidY-46);
				AvatarGlow.Position = AvatarBackground.Position;
				AvatarSprite.Position = AvatarBackground.Position;
				LineSprite.Position = new CCPoint(AvatarBackground.PositionX+150, AvatarBackground.PositionY);

				NameLabel.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 275, VisibleBoundsWorldspace.MidY + 125);
				PlayerNameLabel.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 275, VisibleBoundsWorldspace.MidY + 75);
				DroneFirmwareVersionLabel.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 275, VisibleBoundsWorldspace.MidY - 20);

				UpgradeFirmwareButton.Position = new CCPoint(VisibleBoundsWorldspace.MidX + 150, VisibleBoundsWorldspace.MidY + 10);

				DoneButton.Position = new CCPoint(VisibleBoundsWorldspace.MidX + 205, VisibleBoundsWorldspace.MinY + 80);
				LogoutButton.Position = new CCPoint(VisibleBoundsWorldspace.MidX+20, VisibleBoundsWorldspace.MinY + 78);
				LogoutLabel.Position = new CCPoint(VisibleBoundsWorldspace.MidX - 90, VisibleBoundsWorldspace.MinY + 82);

				for (int i = 0; i < ColorButtonList.Count; i++)
				{
					ColorButtonList[i].Scale = 0.8f;
					// Scale is set first so ScaledContentSize gives the scaled height and the
					// swatches stack without gaps, e.g. MaxY 768 and height 40 put i = 2 at 768 -
					// 169 - 80 = 519.
					float yPos = VisibleBoundsWorldspace.MaxY - 169 - i * ColorButtonList[i].ScaledContentSize.Height;
					ColorButtonList[i].Position = new CCPoint(VisibleBoundsWorldspace.MaxX, yPos);
				}

				CreditsLabel.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 275, VisibleBoundsWorldspace.MidY - 100);
				CurrencyLogo.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 300, VisibleBoundsWorldspace.MidY - 175);
				CurrencyLabel.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 350, VisibleBoundsWorldspace.MidY - 175);
				// Absolute coordinates, not relative to VisibleBoundsWorldspace like the other
				// elements.
				BadgesButton.Position = (new CCPoint(141, 158));
				BadgesLabel.Position = (new CCPoint(207, 158));
			}
			else
			{
				float sundarFix = 30;
				AvatarBackground.Position = new CCPoint(VisibleBoundsWorldspace.MinX+154, VisibleBoundsWorldspace.MidY-46);
				// Resets the 0.9 scale set in AddAssets, so the avatar is full size on non-4x3
				// screens.
				AvatarGlow.Scale = 1.0f;
				AvatarGlow.Position = AvatarBackground.Position;
				AvatarSprite.Scale = 1.0f;
				AvatarSprite.Position = AvatarBackground.Position;

				NameLabel.Position = new CCPoint(VisibleBoundsWorldspace.MinX+300, VisibleBoundsWorldspace.MidY+125);
				PlayerNameLabel.Position = new CCPoint(VisibleBoundsWorldspace.MinX+300, VisibleBoundsWorldspace.MidY+75);
				DroneFirmwareVersionLabel.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 300, VisibleBoundsWorldspace.MidY - 20);

				UpgradeFirmwareButton.Position = new CCPoint(VisibleBoundsWorldspace.MidX + 150, VisibleBoundsWorldspace.MidY + 10);

				DoneButton.Position = new CCPoint(VisibleBoundsWorldspace.MidX + 292, VisibleBoundsWorldspace.MinY + 55);
				LogoutButton.Position = new CCPoint(VisibleBoundsWorldspace.MidX + 100, VisibleBoundsWorldspace.MinY + 55);
				LogoutLabel.Position = new CCPoint(VisibleBoundsWorldspace.MidX - 20, VisibleBoundsWorldspace.MinY + 55);
				for (int i = 0; i < ColorButtonList.Count; i++)
				{
					ColorButtonList[i].Scale = .95f;
					float yPos = VisibleBoundsWorldspace.MaxY - 147 - i * ColorButtonList[i].ScaledContentSize.Height;
					// On 16x10 the whole swatch column sits 34 units lower.
					if(GlobalVariables.ScreenResolution == Resolution.Res16x10)
						yPos -= 34;
					ColorButtonList[i].Position = new CCPoint(VisibleBoundsWorldspace.MaxX, yPos);
				}

				CreditsLabel.Position = new CCPoint(VisibleBoundsWorldspace.MinX+300, VisibleBoundsWorldspace.MidY-75);
				CurrencyLogo.Position = new CCPoint(VisibleBoundsWorldspace.MinX+300, VisibleBoundsWorldspace.MidY-175);
				CurrencyLabel.Position = new CCPoint(VisibleBoundsWorldspace.MinX+350, VisibleBoundsWorldspace.MidY-175);
				BadgesButton.Position = (new CCPoint(427, 54));
				BadgesLabel.Position = (new CCPoint(VisibleBoundsWorldspace.MinX + 245, VisibleBoundsWorldspace.MinY + 70));
				// On 16x10 the bottom row (badges, logout, done) moves up by sundarFix, 30 units.
				if(GlobalVariables.ScreenResolution == Resolution.Res16x10)
				{
	                BadgesLabel.PositionY += sundarFix;
		            BadgesButton.PositionY += sundarFix;
	                LogoutLabel.PositionY += sundarFix;
	                LogoutButton.PositionY += sundarFix;
	                DoneButton.PositionY += sundarFix;
				}
			}
		}

		/// <summary>
		/// Sends the default colour to the drone and saves data before switching to the intro
		/// layer, which disposes this layer.
		/// </summary>
		private void DoneClicked(object sender, EventArgs e)
		{
			App.BLEMessage.SendDefaultColor();
			Data.Write();
			ReplaceLayer(new IntroLayer());
		}

		private void SettingsClicked(object sender, EventArgs e)
		{
            // Settings open as an overlay at z-order 1000 on this layer instead of replacing it.
            AddChild(new SettingsLayer(true), 1000);
		}

		private void InfoButtonClicked(object sender, EventArgs args)
		{
            var uri = new Uri("http://www.vendor.example/faq/");
			// Opens the FAQ page through Xamarin.Forms, outside the game scene.
			Xamarin.Forms.Device.OpenUri(uri);
		}

		/// <summary>
		/// Same steps as HandleLogoutClick: show the login layer, then disconnect the drone.
		/// </summary>
		void HandleBackSpaceButtonClicked(object sender, EventArgs args)
		{
			ReplaceLayer(new LogLayer());
            App.BluetoothLE.DisconnectDevice();
		}

		public void PopIn()
		{
		}

		/// <summary>
		/// Called by ReplaceLayer on every layer in the scene; the layer is removed and then
		/// disposed, so it must not be used afterwards.
		/// </summary>
		public void PopOut()
		{
			RemoveFromParent();
			Dispose();
		}

		public void Reset()
		{
		}

		/// <summary>
		/// Leaves newLayer as the only layer in the shared scene: every other child is popped out,
		/// then newLayer is added if it is not there yet.
		/// </summary>
		private void ReplaceLayer(CCLayer newLayer)
		{
			// Iterates over a copy because PopOut removes children from the scene, which would
			// change the collection during enumeration. Each child is cast to IGameLayerInterface,
			// so a child that does not implement it throws InvalidCastException.
			foreach (IGameLayerInterface gameLayer in new List<CCNode>(GlobalVariables.ControlCocosSharpScene.Children))
			{
				if (gameLayer != newLayer)
				{
					gameLayer.PopOut();
				}
			}
			// Contains check prevents adding a layer that is already a child a second time.
			if (!GlobalVariables.ControlCocosSharpScene.Children.Contains(newLayer))
			{
				GlobalVariables.ControlCocosSharpScene.AddChild(newLayer);
			}
		}
	}
}
