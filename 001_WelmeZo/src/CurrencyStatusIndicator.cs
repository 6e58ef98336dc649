/*
 * Shows the player's currency as a right-anchored label beside a spinning logo, and awards
 * currency during flight. Start schedules a five-second tick, and each tick counts only while the
 * flight flag is 1 and Bluetooth LE is connected. Every twelfth counted tick awards 100 and resets
 * the counter. Each tick reads the label, so AddedToScene must run before Start.
 */
using System.Timers;

using CocosSharp;

namespace WelmeZo
{
    public class CurrencyStatusIndicator : CCNode
    {
        private CCSprite CurrencyLogo;
        private CCLabel CurrencyLabel;

        public CurrencyStatusIndicator()
        {
            CurrencyEarningTimer = new Timer(5000);
            CurrencyEarningTimer.Elapsed += CurrencyEarningElapsed;
        }

        private Timer CurrencyEarningTimer;
        /// <summary>
        /// Counts ticks spent flying while connected; at 5 seconds per tick, 12 ticks is 60 seconds
        /// of flight.
        /// </summary>
        private int CurrencyCounter;

        protected override void AddedToScene()
        {
            base.AddedToScene();

            float tmpYCoordinate = ContentSize.Center.Y;

            CurrencyLabel = LabelCreator.CreateLabel(GlobalVariables.CurrentPlayer.PlayerMissionSystem.Currency.ToString(), "fonts/Montserrat-SemiBold.ttf", 20f, CCTextAlignment.Left);
            CurrencyLabel.Position = ContentSize.Center;
            CurrencyLabel.AnchorPoint = new CCPoint(1, 0.5f);
            AddChild(CurrencyLabel);

            CurrencyLogo = new CCSprite("images/MissionSystemImages/CurrencyLogo.png");

            //Scale the logo to match the height of the label    
            CurrencyLogo.Scale = 0.1f;
            // The label ends at the center, so the logo's center sits half its scaled width plus
            // 10 to the right.
            CurrencyLogo.Position = new CCPoint(ContentSize.Center.X + CurrencyLogo.ScaledContentSize.Width / 2 + 10, tmpYCoordinate);

            //Repeate the rotation forever
            CurrencyLogo.RepeatForever(new CCRotateBy(2, 360));
            AddChild(CurrencyLogo);
        }

        private void CurrencyEarningElapsed(object sender, ElapsedEventArgs e)
        {
            if (App.BLEMessage.MwGui.isFlying == 1 && App.BluetoothLE.Connected)
            {
                CurrencyCounter++;
            }

            // Ticks while grounded don't reset the counter, so progress carries across
            // interruptions.
            if (CurrencyCounter >= 12)
            {
                CurrencyCounter = 0;
                GlobalVariables.CurrentPlayer.PlayerMissionSystem.AwardCurrency(100, true);
            }

            CurrencyLabel.Text = GlobalVariables.CurrentPlayer.PlayerMissionSystem.Currency.ToString();
        }

        private void ScheduleCurrencyEarning(float delta)
        {
            CurrencyEarningElapsed(null, null);
        }

        public void Start()
        {
            Schedule(ScheduleCurrencyEarning, 5f);
        }

        public void Stop()
        {
            Unschedule(ScheduleCurrencyEarning);
        }
    }
}
