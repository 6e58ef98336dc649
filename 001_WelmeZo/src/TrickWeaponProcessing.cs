/*
 * Polls the Bluetooth link for incoming weapon hits and applies the matching effect to the drone.
 * Start and Stop drive a 200 ms repeating timer. Its handler asks App.BLEMessage for game data,
 * converts the received byte through FreeFlightWeapons and passes the result to ProcessDebuff.
 * After any hit other than MachineGun, CanBeHit blocks further effects until a one-shot 2-second
 * cooldown timer resets it.
 */
using System.Timers;

namespace WelmeZo
{
    public class TrickWeaponProcessing
    {
        Timer IRTimer;
        Timer CooldownTimer;

        bool CanBeHit = true;



		public TrickWeaponProcessing()
        {

            IRTimer = new Timer(200);
            IRTimer.AutoReset = true;
            IRTimer.Elapsed += IRTimerElapsed;

			CooldownTimer = new Timer(2000);
			CooldownTimer.AutoReset = false;
            CooldownTimer.Elapsed += CooldownTimerElapsed;
        }


        /// <summary>
        /// Both handlers are System.Timers events, so they run on thread-pool threads rather than
        /// the game loop.
        /// </summary>
        private void IRTimerElapsed(object sender, ElapsedEventArgs e)
        {
            if (App.BluetoothLE.Connected)
            {
                App.BLEMessage.check_game();
                PlayerDebuf type = FreeFlightWeapons.GetDebufValue(App.BLEMessage.MwGui.dnb_rcv_game);
                ProcessDebuff(type);
            }
        }

        private void CooldownTimerElapsed(object sender, ElapsedEventArgs e)
        {
            CanBeHit = true;
        }

        /// <summary>
        /// Example: a received 113 maps to Kick, calls KickDrone(500), sets the hit LED effect and
        /// blocks hits for 2 seconds. None changes nothing and leaves CanBeHit as it was.
        /// </summary>
        private void ProcessDebuff(PlayerDebuf debuf)
        {
            if (CanBeHit)
            {
                switch (debuf)
                {
                    case PlayerDebuf.Drop:
                        DroneDevice.DropDrone(400);
                        break;
                    case PlayerDebuf.Flip:
                        DroneDevice.DoFlip(Flip.Front);
                        break;
                    case PlayerDebuf.Freeze:
                        DroneDevice.FreezeDrone(1000);
                        break;
                    case PlayerDebuf.Kick:
                        DroneDevice.KickDrone(500);
                        break;
                    case PlayerDebuf.MachineGun:
                        DroneDevice.StartMachineGunHit();
                        break;
                    case PlayerDebuf.Rotate:
                        DroneDevice.RotateBy(180);
                        break;
                }

                if (debuf != PlayerDebuf.None)
                {
                    DroneDevice.SetDroneEffect(new HitLedEffect());
                    
                    if (debuf != PlayerDebuf.MachineGun)
                    {
                        CanBeHit = false;
                        CooldownTimer.Start();
                    }
                }
            }

        }



        public void Start()
        {
            IRTimer?.Start();
        }

        /// <summary>
        /// Only the polling stops; a pending cooldown still fires and sets CanBeHit back to true.
        /// </summary>
        public void Stop()
        {
            IRTimer?.Stop();
        }
    }
}
