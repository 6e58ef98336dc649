/*
 * Implements a fire button with a coloured bar overlay that refills over a set cooldown after each
 * release. On release, CooldownStart runs when Cooldown is positive: it disables and greys the
 * button, zeroes the bar and ticks every 0.02 s. Each tick adds CooldownIncrement until the bar
 * reaches 100, then hides the overlay, re-enables and recolours the button, and plays the sound
 * set by SetCooldownFinishedSound. The top and bottom variants differ only in the bar's fill
 * direction. GlobalVariables.CurrentPlayer is read without a null check during construction, in
 * Enable, in Disable and in the visual callbacks, so it must be set beforehand.
 */
using System;
using CocosSharp;

namespace WelmeZo
{
	public class FireButton : Button, IVariableColor
	{
		FireButtonType Type ;
		CCProgressTimer CooldownProgressBar;
		PlayerColorSprite ButtonLogo ;

		float CooldownIncrement;
		float cooldown;
		public float Cooldown
		{
			get { return cooldown; }
			set 
			{ 
				cooldown = value;
				// This is the percentage added per 0.02 s tick, so the bar fills in Cooldown
				// seconds: a cooldown of 1 gives 50 ticks with an increment of 2.
				CooldownIncrement = 100 / (cooldown / 0.02f);
			}
		}
		private string CooldownFinishedSound = "";

		public override byte Opacity
		{
			get { return  base.Opacity;}
			set
			{
				base.Opacity = value;
				// The bar overlay follows the button's opacity, so hiding the button also hides
				// its cooldown fill.
				CooldownProgressBar.Opacity = value;
			}
		}

		/// <summary>
		/// Flipping mirrors the bar sprite and moves the logo to 70 left of centre or 100 right of
		/// centre.
		/// </summary>
		public bool FlipX
		{
			get { return base.FlipX; }
			set
			{
				base.FlipX = value;
				CooldownProgressBar.Sprite.FlipX = value;
				if (value)
					ButtonLogo.PositionX = ContentSize.Center.X - 70;
				else
					ButtonLogo.PositionX = ContentSize.Center.X + 100;
			}
		}

		public FireButton(string file, FireButtonType type) : base(file) 
		{
			Type = type;
			switch(type)
			{
				case FireButtonType.Top:
					CreateTopButton(file);
					break;
				case FireButtonType.Bottom:
					CreateBottomButton(file);
					break;
			}
			Click_ended += CooldownStart;
		}
		protected override void AddedToScene(){
			base.AddedToScene();
            Opacity = 0;
			CooldownProgressBar.Percentage = 0;
			UpdatePlayerColor();
		}

		void CreateTopButton(string file)
		{
			this.Color = GlobalVariables.CurrentPlayer.GetControlColor();
			//Logo
			ButtonLogo = new PlayerColorSprite("SHOP/lock");
			ButtonLogo.Scale = 0.4f;
			ButtonLogo.Position = new CCPoint(100, 90);
			// Z-order 30000 keeps the logo drawn above the bar, which sits at 0.
			AddChild(ButtonLogo,30000);

			//Cooldown
			CooldownProgressBar = new CCProgressTimer(file);
			CooldownProgressBar.Type = CCProgressTimerType.Bar;
			CooldownProgressBar.Midpoint = new CCPoint(0, 0);
			CooldownProgressBar.BarChangeRate = new CCPoint(0, 1);
			CooldownProgressBar.Color = GlobalVariables.CurrentPlayer.GetControlColor();
			CooldownProgressBar.Position = ContentSize.Center;
			AddChild(CooldownProgressBar,0);
		}
		void CreateBottomButton(string file)
		{
			this.Color = GlobalVariables.CurrentPlayer.GetControlColor();
			//Logo
			ButtonLogo = new PlayerColorSprite("SHOP/lock");
			ButtonLogo.Scale = 0.4f;
			ButtonLogo.Position = new CCPoint(100, 90);
			AddChild(ButtonLogo,30000);

			//Cooldown
			CooldownProgressBar = new CCProgressTimer(file);
			CooldownProgressBar.Type = CCProgressTimerType.Bar;
			// Midpoint (1,1) with change rate (0,1) makes this bar fill from the top, unlike the
			// Top variant's (0,0), which fills from the bottom.
			CooldownProgressBar.Midpoint = new CCPoint(1, 1);
			CooldownProgressBar.BarChangeRate = new CCPoint(0, 1);
			CooldownProgressBar.Color = GlobalVariables.CurrentPlayer.GetControlColor();
			CooldownProgressBar.Position = ContentSize.Center;
			AddChild(CooldownProgressBar,0);
		}
		protected override void ChangeVisualRest()
		{
			this.Color = GlobalVariables.CurrentPlayer.GetControlColor();
			Opacity = 0;
		}
		protected override void ChangeVisualPressed()
		{
			Opacity = 255;
			Visible = true;
		}
		void CooldownStart(object sender, EventArgs args)
		{
			if(CooldownProgressBar == null)
				return;

			if (Cooldown > 0)
			{
				Disable();
				CooldownProgressBar.Color = GlobalVariables.CurrentPlayer.GetControlColor();
				CooldownProgressBar.Percentage = 0;
				Schedule(ScheduleCooldown, 0.02f);
				Opacity = 255;
			}
		}

		public void ScheduleCooldown(float delta)
		{
			if(CooldownProgressBar == null)
				return;
		
			CooldownProgressBar.Percentage =  CooldownProgressBar.Percentage + CooldownIncrement;


			if(CooldownProgressBar.Percentage >= 100)
			{
				Opacity = 0;
				Unschedule(ScheduleCooldown);
				Enable();
				ChangeVisualRest();
				GlobalVariables.AudioEngine.PlaySound(CooldownFinishedSound);

			}
		}
		public override void Enable()
		{
			base.Enable();
			// Recolours only once the bar has reached 100, so enabling mid-cooldown keeps the
			// disabled colours; ForceEnable skips this check.
			if (CooldownProgressBar != null && !(CooldownProgressBar.Percentage < 100))
			{
				this.Color = GlobalVariables.CurrentPlayer.GetControlColor();
				CooldownProgressBar.Color = GlobalVariables.CurrentPlayer.GetControlColor();
				ButtonLogo.Color = GlobalVariables.CurrentPlayer.GetControlColor();
			}
		}

		public void ForceEnable() {
			base.Enable();
			this.Color = GlobalVariables.CurrentPlayer.GetControlColor();
			CooldownProgressBar.Color = GlobalVariables.CurrentPlayer.GetControlColor();
			ButtonLogo.Color = GlobalVariables.CurrentPlayer.GetControlColor();
		}
		public override void Disable()
		{
			base.Disable();
			this.Color = GlobalVariables.CurrentPlayer.GetDisabledControlColor();
			CooldownProgressBar.Color = GlobalVariables.CurrentPlayer.GetDisabledControlColor();
			ButtonLogo.Color = GlobalVariables.CurrentPlayer.GetDisabledControlColor();
		}
		public void ChangeLogoSprite(string spriteName, float scale = 1)
		{
			float storeScale = ButtonLogo.ScaledContentSize.Width;
			var position = ButtonLogo.Position;
			RemoveChild(ButtonLogo, true);
			ButtonLogo = new PlayerColorSprite(spriteName);
			// Keeps the logo's on-screen width, multiplied by scale: an old width of 80 and a new
			// sprite 200 wide at scale 1 give 0.4.
			ButtonLogo.Scale = (scale*storeScale) / ButtonLogo.ContentSize.Width;
			ButtonLogo.Position = position;
			AddChild(ButtonLogo,300);
		}
		
		public void UpdatePlayerColor()
		{
			if (GlobalVariables.CurrentPlayer != null)
			{
				this.Color = GlobalVariables.CurrentPlayer.GetControlColor();
				CooldownProgressBar.Color = GlobalVariables.CurrentPlayer.GetControlColor();
				ButtonLogo.UpdatePlayerColor();
			}
		}

		public void SetCooldownFinishedSound(string sound)
		{
			CooldownFinishedSound = sound;
		}
	}
}
