/*
 * Drives a boost button whose vertical bar drains while it is held. Holding starts a 0.1 s tick
 * that, while the button is full, removes 4 percentage points from the bar and sets the BLE
 * message's temporary tilt limit to 25; releasing stops the tick and clears the limit. When the
 * level drops below 1, the IsActive setter empties the bar, blackens the icon, stops sounds and
 * disables the button. Child sprites are built only when the node enters the scene, so IsActive
 * and UpdatePlayerColor need AddedToScene to have run first.
 */
using System;
using CocosSharp;
namespace WelmeZo
{
	public class CooldownButton : Button, IVariableColor
	{
		private CCProgressTimer Cooldown;
		private CCSprite CooldownSprite;
		private CCSprite NitroIconSprite;
		public float CooldownNumber { get; private set; }
		private string CooldownSpriteName;
		private bool isFull;
		/// <summary>
		/// Setting true refills both the stored level and the bar to 100 and re-enables the button;
		/// setting false empties both.
		/// </summary>
		public bool IsActive 
		{
			get { return isFull; }
			set 
			{
				isFull = value;
				if (value)
				{
					CooldownNumber = 100;
					Cooldown.Percentage = 100;
					NitroIconSprite.Color = CCColor3B.White;
					Enable();
				}
				else
				{
					CooldownNumber = 0;
					Cooldown.Percentage = 0;
					NitroIconSprite.Color = CCColor3B.Black;
					GlobalVariables.AudioEngine.StopPlayingSounds();
					Disable();
				}
			} 
		}


		public CooldownButton(string spriteInactive, string spriteActive, ButtonType buttonType, bool isFull) : base(spriteInactive) 
		{
			if (buttonType == ButtonType.Nitro)
			{
				CooldownSpriteName = spriteActive;
				CooldownSprite = new CCSprite(CooldownSpriteName);
				if (isFull)
				{
					CooldownNumber = 100;
					this.isFull = true;
				}
				else
				{
					CooldownNumber = 0;
					this.isFull = false;
				}		
			}
		}
		void AddAssets()
		{
			Cooldown = new CCProgressTimer(CooldownSprite);
			// A bar type with midpoint (0,0) and change rate (0,1) fills vertically from the
			// bottom edge.
			Cooldown.Type = CCProgressTimerType.Bar;
			Cooldown.Midpoint = new CCPoint(0, 0);
			Cooldown.BarChangeRate = new CCPoint(0, 1);
			Cooldown.Percentage = CooldownNumber;
			Cooldown.Position = ContentSize.Center;
			AddChild(Cooldown);

			NitroIconSprite = new CCSprite("images/APKA DATA/BUTTON ICONS/icon_speed.png");
			NitroIconSprite.Position = new CCPoint(80, 90);
			UpdatePlayerColor();
			AddChild(NitroIconSprite);
		}
		protected override void AddedToScene()
		{
			base.AddedToScene();
			AddAssets();
			SetSound("Boost");
			Click_ended += HandleClickEnded;
			Click_started += HandleClickStarted;
		}
		void HandleClickStarted(object sender, EventArgs e)
		{
			Schedule(ScheduleCooldown, 0.1f);
		}
		void HandleClickEnded(object sender, EventArgs e)
		{
			Unschedule(ScheduleCooldown);
			App.BLEMessage.TemporaryTiltLimit = 0;
		}
		void ScheduleCooldown(float delta)
		{
			if (isFull)
			{
				// Starting from 100, 25 ticks (about 2.5 s held) reach 0, which the check below
				// catches.
				Cooldown.Percentage = Cooldown.Percentage - 4;
				CooldownNumber = Cooldown.Percentage;
				App.BLEMessage.TemporaryTiltLimit = 25;
			}
			if (CooldownNumber < 1)
			{
				CooldownNumber = 0;
				Cooldown.Percentage = 0;
				App.BLEMessage.TemporaryTiltLimit = 0;
				IsActive = false;
				Unschedule(ScheduleCooldown);
			}
		}
		public void UpdatePlayerColor()
		{
			if (GlobalVariables.CurrentPlayer != null)
			{
				this.Color = GlobalVariables.CurrentPlayer.GetControlColor();
				CooldownSprite.Color = GlobalVariables.CurrentPlayer.GetControlColor();
			}
		}
	}
}
