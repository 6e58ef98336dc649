/*
 * Polls the drone every half second and shows one status word beside a coloured drone icon. The
 * first matching case wins, in this order: disconnected, low battery, soft surface under the
 * sonar, not level on the ground, or OK. Each tick also sends two parameter queries. On entering
 * the sonar or level warning, a blinking LED effect is set once, tracked by two flags that the OK
 * case and Start clear. Stop clears the effect and halts polling.
 */
using System;

using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    public class DroneStatusIndicator : CCNode
    {
        private bool UncalibratedStatus = false;
        private bool SonarSignalLostStatus = false;
        private CCSprite StatusSprite;
        private CCLabel StatusTextLabel;

        protected override void AddedToScene()
        {
            base.AddedToScene();

            //Adding the status text label
            StatusTextLabel = LabelCreator.CreateLabel(AppResources.DroneOK.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 45f, CCTextAlignment.Center);
            StatusTextLabel.Position = ContentSize.Center;
            StatusTextLabel.Scale = 2;
            AddChild(StatusTextLabel);

            //Adding the status sprite
            StatusSprite = new CCSprite("images/HDGraphic/PickNumberLabel/dron_farba_big.png");
            StatusSprite.PositionY = StatusTextLabel.PositionY;
            StatusSprite.PositionX = -StatusTextLabel.ScaledContentSize.Width / 2 - StatusSprite.ScaledContentSize.Width / 2 - 30;
            AddChild(StatusSprite);

            Start();
        }

        private void ScheduleStatusChange(float delta)
        {
            // Level means both reported angles lie strictly within ±20; for example, angx of 25
            // makes it false.
            bool isLeveled = Math.Abs(App.BLEMessage.MwGui.angx) < 20
                && Math.Abs(App.BLEMessage.MwGui.angy) < 20;

            //the block queries the drone paramaters
            App.BLEMessage.MSPquery(108);
            App.BLEMessage.MSPquery(102);

            //handling the status change
            if (!App.BluetoothLE.Connected)
            {
                StatusSprite.Color = new CCColor3B(100, 100, 100);
                StatusTextLabel.Text = AppResources.DroneDisconnected.ToUpper();
            }
            else if (App.BLEMessage.MwGui.batteryPercentage <= 10)
            {
                // A battery at 10 or below outranks the sonar and level warnings.
                StatusSprite.Color = CCColor3B.Red;
                StatusTextLabel.Text = AppResources.BatteryLow.ToUpper();
            }
            else if (App.BLEMessage.MwGui.SonarSoftSurface && !GlobalVariables.ControlScreenLayer.joystick.AutoStarting)
            {
                StatusSprite.Color = CCColor3B.Blue;
                StatusTextLabel.Text = AppResources.SonarSignalLost.ToUpper();

                // The flag keeps the blink effect from being recreated on every tick while the
                // warning lasts.
                if (!SonarSignalLostStatus)
                {
                    DroneDevice.StatusEffect = new BlickLedEffect(10, CCColor3B.Blue, false);
                    SonarSignalLostStatus = true;
                }

                if (App.BLEMessage.MwGui.isFlying == 0)
                {
                    // Clearing the soft-surface flag once the drone is grounded lets the next tick
                    // fall through to the later cases.
                    App.BLEMessage.MwGui.SonarSoftSurface = false;
                }
            }
            else if (!isLeveled && App.BLEMessage.MwGui.isFlying == 0)
            {
                StatusSprite.Color = CCColor3B.Yellow;
                StatusTextLabel.Text = AppResources.LevelYourDrone.ToUpper();

                if (!UncalibratedStatus && App.BLEMessage.MwGui.isFlying == 0)
                {
                    DroneDevice.StatusEffect = new BlickLedEffect(10, CCColor3B.Yellow, false);
                    UncalibratedStatus = true;
                }
            }
            else
            {
                StatusSprite.Color = CCColor3B.Green;
                StatusTextLabel.Text = AppResources.DroneOK.ToUpper();

                if (SonarSignalLostStatus || UncalibratedStatus)
                {
                    SonarSignalLostStatus = false;
                    UncalibratedStatus = false;
                }

                // The effect is set to null on every OK tick, not only on the change into OK.
                DroneDevice.StatusEffect = null;
            }

            // The icon is offset left of the origin by half the label width, half the icon width
            // and a 30 px gap. This repeats every tick because the label text, and with it its
            // width, changes.
            StatusSprite.PositionX = -StatusTextLabel.ScaledContentSize.Width / 2 - StatusSprite.ScaledContentSize.Width / 2 - 30;
        }

        public void Start()
        {
            Schedule(ScheduleStatusChange, 0.5f);

            // Resetting the flags lets a warning that persisted across Stop and Start blink again.
            SonarSignalLostStatus = false;
            UncalibratedStatus = false;
        }

        public void Stop()
        {
            DroneDevice.StatusEffect = null;
            Unschedule(ScheduleStatusChange);
        }
    }
}
