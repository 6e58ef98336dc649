/*
 * Shows the drone battery level as a horizontal bar over a background sprite, refreshed twice a
 * second. The glow and bar children are built when the node enters the scene, and polling starts
 * then. Each tick reads the stored percentage and shows or hides the bar by connection state. It
 * then calls for a battery check and tints the glow and bar with the current player's colour, or
 * white without a player.
 */
using System;

using CocosSharp;

namespace WelmeZo
{
    public class BatteryStatusIndicator : CCSprite
    {
        private CCSprite GlowSprite;
        CCProgressTimer BatteryLife;

        public BatteryStatusIndicator() : base("images/APKA DATA/BATTERY/battery_background.png")
        {
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            GlowSprite = new CCSprite("images/APKA DATA/BATTERY/battery_glow.png");
            GlowSprite.Position = ContentSize.Center;
            AddChild(GlowSprite);

            BatteryLife = new CCProgressTimer("images/APKA DATA/BATTERY/battery_progress.png");
            BatteryLife.Type = CCProgressTimerType.Bar;
            BatteryLife.Position = ContentSize.Center;
            // A midpoint at the left edge with change rate (1, 0) makes the bar grow rightward
            // only, so a value of 40 fills the left 40 percent.
            BatteryLife.Midpoint = new CCPoint(0, 0);
            BatteryLife.BarChangeRate = new CCPoint(1, 0);
            AddChild(BatteryLife);

            Start();
        }

        private void ScheduleBatteryStatus(float delta)
        {
            // This is the value already stored. The battery check below is called after it is
            // read, so anything that check changes shows on a later tick.
            byte BatteryPercentage = App.BLEMessage.MwGui.batteryPercentage;

            if (App.BluetoothLE.Connected)
            {
                BatteryLife.Percentage = BatteryPercentage;
                BatteryLife.Visible = true;

                App.BLEMessage.check_battery_status();
            }
            else
            {
                BatteryLife.Visible = false;
            }

            CCColor3B CurrentColor = (GlobalVariables.CurrentPlayer != null) ? GlobalVariables.CurrentPlayer.GetColor() : CCColor3B.White;
            GlowSprite.Color = CurrentColor;
            BatteryLife.Color = CurrentColor;
        }

        public void Start()
        {
            Schedule(ScheduleBatteryStatus, 0.5f);
        }

        public void Stop()
        {
            Unschedule(ScheduleBatteryStatus);
        }
    }
}
