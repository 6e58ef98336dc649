/*
 * A shield button that, when clicked with a cooldown above zero, disables itself and shows a
 * radial progress fill before enabling again. CooldownStart schedules ScheduleCooldown every 0.02
 * seconds; each tick adds CooldownIncrement percent until the fill reaches 100, then unschedules
 * and restores the active look. All children share the default z-order, so they draw in the order
 * added, with the progress bar lowest and the icon on top.
 */
using CocosSharp;
using System;

namespace WelmeZo
{
    public class ShieldButton : Button, IVariableColor
    {
        CCProgressTimer CooldownProgressBar;
        float CooldownIncrement;
        public float Cooldown
        {
            get { return cooldown; }
            set
            {
                cooldown = value;
                // Percent added per 0.02 s tick: a 2 s cooldown gives 100 ticks of 1 percent. A
                // cooldown of 0 gives an infinite increment, but CooldownStart skips the timer
                // unless Cooldown is above 0.
                CooldownIncrement = 100 / (cooldown / 0.02f);
            }
        }
     
        CCSprite ButtonBottom;
        PlayerColorSprite OuterCircleSprite;
        PlayerColorSprite InnerCircleSprite;
        PlayerColorSprite OutlineSprite;
        PlayerColorSprite IconSprite;

        float cooldown;

        public ShieldButton(string file = "images/APKA DATA/SHIELD BUTTON/shield_button_background.png") : base(file)
        {
            // The progress bar uses the same image as the background; its colour is set here and
            // again at each cooldown start, since UpdatePlayerColor does not reach it.
            CooldownProgressBar = new CCProgressTimer(file);
            CooldownProgressBar.Type = CCProgressTimerType.Radial;
            CooldownProgressBar.Midpoint = new CCPoint(0, 0);
            CooldownProgressBar.BarChangeRate = new CCPoint(0, 1);
            CooldownProgressBar.Position = ContentSize.Center;
            CooldownProgressBar.Color = GlobalVariables.CurrentPlayer.GetControlColor();
            AddChild(CooldownProgressBar);

            OuterCircleSprite = new PlayerColorSprite("images/APKA DATA/SHIELD BUTTON/shield_button_white.png");
            OuterCircleSprite.Position = ContentSize.Center;
            AddChild(OuterCircleSprite);

            ButtonBottom = new CCSprite("images/APKA DATA/SHIELD BUTTON/shield_button_black.png");
            ButtonBottom.Position = ContentSize.Center;
            AddChild(ButtonBottom);

            InnerCircleSprite = new PlayerColorSprite("images/APKA DATA/SHIELD BUTTON/shield_button_outline_white.png");
            InnerCircleSprite.Position = ContentSize.Center;
            AddChild(InnerCircleSprite);

            OutlineSprite = new PlayerColorSprite("images/APKA DATA/SHIELD BUTTON/shield_button_outline_active.png");
            OutlineSprite.Position = ContentSize.Center;
            AddChild(OutlineSprite);

            IconSprite = new PlayerColorSprite("images/APKA DATA/SHIELD BUTTON/shield_button_icon.png");
            IconSprite.Position = ContentSize.Center;
            AddChild(IconSprite);


            // Every click goes to CooldownStart.
            Click_ended += CooldownStart;
        }

        public void SetDefaultPosition(CCRect VisibleBoundsWorldspace)
        {
            Position = new CCPoint(VisibleBoundsWorldspace.MinX + 115, 
                                   VisibleBoundsWorldspace.MinY + 250);
        }

        void CooldownStart(object sender, EventArgs args)
        {
            if(CooldownProgressBar == null)
            {
                return;
            }

            if (Cooldown > 0)
            {
                Disable();
                CooldownProgressBar.Color = GlobalVariables.CurrentPlayer.GetControlColor();
                CooldownProgressBar.Percentage = 0;
                Schedule(ScheduleCooldown, 0.02f);
                // The circles stay hidden and the outline shows its disabled texture until
                // ScheduleCooldown reaches 100 percent.
                OuterCircleSprite.Visible = false;
                InnerCircleSprite.Visible = false;
                OutlineSprite.Texture = new CCTexture2D("images/APKA DATA/SHIELD BUTTON/shield_button_outline_disabled.png");
            }
        }

        public void ScheduleCooldown(float delta)
        {
            if (CooldownProgressBar == null)
            {
                return;
            }

            CooldownProgressBar.Percentage = (CooldownProgressBar.Percentage += CooldownIncrement);
            // At 100 percent or more the tick stops, the button enables again and the active
            // outline texture returns.
            if (CooldownProgressBar.Percentage >= 100)
            {
                Unschedule(ScheduleCooldown);
                Enable();
                OuterCircleSprite.Visible = true;
                InnerCircleSprite.Visible = true;
                OutlineSprite.Texture = new CCTexture2D("images/APKA DATA/SHIELD BUTTON/shield_button_outline_active.png");
            }
        }

        public void UpdatePlayerColor()
        {
            // Recolours only the IVariableColor children, the four PlayerColorSprite layers; the
            // progress bar and black bottom are left as they are.
            foreach(CCNode child in Children)
            {
                if(child is IVariableColor)
                {
                    ((IVariableColor)child).UpdatePlayerColor();
                }
            }
        }
    }
}
