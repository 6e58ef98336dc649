using System;
using System.Linq;
using System.Diagnostics;
using System.Timers;


namespace WelmeZo
{
    /// <summary>
    /// Runs one round on timers: it polls the IR state every 200 ms, lets the base try to shoot
    /// once a second, and counts the player's lives.
    /// </summary>
    public class BaseConquerGameLogic : IDisposable
    {
        /// <summary>
        /// Time when the last kill was commited
        /// </summary>
        static DateTime LastBaseKill = DateTime.UtcNow.AddSeconds(-20);

        /// <summary>
        /// Data relevant to game
        /// </summary>
        BaseConquerGameInfo GameInfo;

        /// <summary>
        /// IR codes for sending actions
        /// </summary>
        byte DroneLightShotMessage, DroneHeavyShotMessage, BaseLightShotMessage, BaseHeavyShotMessage;

        /// <summary>
        /// Timers used to check if something happend
        /// </summary>
        System.Timers.Timer IRReceiveTimer, BaseShootingTimer, ShootDelayTimer;

        /// <summary>
        /// Stop watch to measure shooting distance
        /// </summary>
        Stopwatch BaseInRangeStopwatch;

        /// <summary>
        ///  Checks if drone is flying
        /// </summary>
        bool DroneIsFlying = false;

        /// <summary>
        /// Damage from last hit (needed for MachineGun)
        /// </summary>
        byte CurrentDamage = 0;

        /// <summary>
        /// Drone can shoot only, when base is not attacking
        /// </summary>
        bool CanShoot = true;
        
        /// <summary>
        /// If drone is hit by base, it has immunity to special attacks (machine gun excluded) for few seconds
        /// </summary>
        bool CanBeHitBySpecialAttack = true;

        /// <summary>
        /// Returns false if last kill was commited less than 20 sec ago
        /// </summary>
        bool CanFinishGame
        {
            get
            {
                Console.WriteLine("Seconds from last game " + (DateTime.UtcNow - LastBaseKill).TotalSeconds);
                // Example: a kill at t=0, then a base-dead report at t=15, is ignored; a report at
                // t=21 counts.
                return ((DateTime.UtcNow - LastBaseKill).TotalSeconds > 20);
            }
        }

        /// <summary>
        /// Random number generator
        /// </summary>
        Random RandomGenerator;

        /// <summary>
        /// Current player lives count
        /// </summary>
        Int16 CurrentLives;

        /// <summary>
        /// Event invoked when player is hit
        /// </summary>
        public event EventHandler<PlayerHitEventArgs> PlayerHit;

        /// <summary>
        /// Event invoked when base is killed
        /// </summary>
        public event EventHandler<EventArgs> BaseKilled;

        /// <summary>
        /// Event invoked when player is killed
        /// </summary>
        public event EventHandler<EventArgs> PlayerKilled;

        /// <summary>
        /// BaseConquerGameLogic constructor
        /// </summary>
        /// <param name="gameInfo">Data</param>
        public BaseConquerGameLogic(BaseConquerGameInfo gameInfo)
        {
            // Data
            this.GameInfo = gameInfo;

            // IR codes
            this.DroneLightShotMessage = BaseConquerDroneIRMessage.CreateDroneShotMessage(GameInfo.PlayerLightShotDamage);
            this.DroneHeavyShotMessage = BaseConquerDroneIRMessage.CreateDroneShotMessage(GameInfo.PlayerHeavyShotDamage);
            // Base shot codes are built from 0 for the light shot and 1 for the heavy shot.
            this.BaseLightShotMessage = BaseConquerDroneIRMessage.CreateBaseShotMessage(0);
            this.BaseHeavyShotMessage = BaseConquerDroneIRMessage.CreateBaseShotMessage(1);

            // Others
            RandomGenerator = new Random();
            CurrentLives = GameInfo.PlayerLivesCount;

            // Setup timers
            SetupTimers();
        }

        /// <summary>
        /// Setups all logic timers
        /// </summary>
        void SetupTimers()
        {
            // IR receive timer
            IRReceiveTimer = new System.Timers.Timer(200);
            IRReceiveTimer.AutoReset = true;
            IRReceiveTimer.Elapsed += IRReceiveTimerElapsed;
            // IR polling starts here, at construction, not only in Start. The base shooting timer
            // waits for Start.
            IRReceiveTimer.Start();

            // Base shooting timer
            BaseShootingTimer = new System.Timers.Timer(1000);
            BaseShootingTimer.AutoReset = true;
            BaseShootingTimer.Elapsed += BaseShootingTimerElapsed;

            // Shoot delay timer
            ShootDelayTimer = new System.Timers.Timer(500);
            // This timer is one-shot and fires once per Start.
            ShootDelayTimer.AutoReset = false;
            ShootDelayTimer.Elapsed += ShootDelayTimerElapsed;

            // Stopwatch
            BaseInRangeStopwatch = new Stopwatch();
        }


        /// <summary>
        /// Called when time to receive IR came
        /// </summary>
        void IRReceiveTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Timer callbacks run on a thread-pool thread, so every event raised from here reaches
            // its handlers on that thread.
            DroneIsFlying = App.BLEMessage.MwGui.isFlying == 1;
            if (DroneIsFlying)
            {
                System.Console.WriteLine(Convert.ToString(App.BLEMessage.MwGui.dnb_rcv_game, 2).PadLeft(8, '0'));
                // Receive IR
                BaseConquerBaseIRMessage message = BaseConquerBaseIRMessage.CreateBaseMessage(App.BLEMessage.MwGui.dnb_rcv_game);

                // Process message
                if (message != null)
                    ProcessBaseMessage(message);
            }
            // check_game runs on every tick, whether or not the drone is flying.
            App.BLEMessage.check_game();
        }

        /// <summary>
        /// Called when base shooting timer came
        /// </summary>
        void BaseShootingTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Next(100) yields 0 to 99, so a probability of 30 gives a 30% chance per second. A
            // value of 0 never shoots; 100 or more always shoots.
            if (CanShoot && DroneIsFlying && RandomGenerator.Next(100) < GameInfo.BaseShootingProbabilty)
            {
                // Stays false until a message reports the base no longer attacking, so only one
                // base shot is in flight at a time.
                CanShoot = false;
                if (GameInfo.BaseLockDetection)
                {
                    // Start delayed shooting and make a small delay
                    ShootDelayTimer.Start();
                    // play warning sound
                    Speaker.speak("Warning");
                }
                else
                    // Shoot immediatelly
                    ShootDelayTimerElapsed(this, null);
            }
        }

        /// <summary>
        /// Called when shooting delay timer came
        /// </summary>
        void ShootDelayTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Decide which shot should be fired
            bool heavyShot = RandomGenerator.Next(100) < GameInfo.BaseHeavyShotProbability;

            // Send to drone
            App.BLEMessage.MwGui.dnb_snd_game = heavyShot ? BaseHeavyShotMessage : BaseLightShotMessage;
            // Remembered so the later hit report applies the damage of the shot actually fired.
            CurrentDamage = heavyShot ? GameInfo.BaseHeavyShotDamage : GameInfo.BaseLightShotDamage;

            System.Console.WriteLine("Base shooting " + (heavyShot ? "heavy shot" : "light shot"));
            App.BLEMessage.send_dnb_ir();
        }


        /// <summary>
        /// Processes message received from drone (can be invalid)
        /// </summary>
        void ProcessBaseMessage(BaseConquerBaseIRMessage message)
        {
            if (message.BaseAlive)
            {
                if (message.BaseAttacking)
                {
                    if (DroneIsFlying)
                    {
                        // Display damage
                        PlayerHit?.Invoke(this, new PlayerHitEventArgs(CurrentDamage));

                        // Process damage
                        ProcessDamage(CurrentDamage);

                        // Process being being killed
                        CurrentLives -= CurrentDamage;
                        if (CurrentLives <= 0)
                            PlayerKilled?.Invoke(this, null);

                        // Shooting from now should not be allowed
                        CanShoot = false;
                    }
                }
                else
                {
                    // Shooting just finished, player can be attacked
                    CanBeHitBySpecialAttack = true;
                    CanShoot = true;
                }

                // Player is in range - start stopwatch
                BaseInRangeStopwatch.Restart();
            }
            else
            {
                // Base-dead reports within 20 s of the previous kill are ignored, so repeated
                // reports raise BaseKilled once.
                if (CanFinishGame)
                {
                    // Back to base drone has won 
                    LastBaseKill = DateTime.UtcNow;
                    BaseKilled?.Invoke(this, null);
                }
            }
        }

        /// <summary>
        /// Processes potential special effect that drone is affected
        /// </summary>
        void ProcessDamage(byte damage)
        {
            // Get my special effect
            PlayerDebuf debuf = damage == GameInfo.BaseLightShotDamage ? GameInfo.BaseLightShotSpecialEffect : GameInfo.BaseHeavyShotSpecialEffect;
            // MachineGun ignores the immunity. Immunity clears when the base reports it has
            // stopped attacking.
            if (CanBeHitBySpecialAttack || debuf == PlayerDebuf.MachineGun)
            {
                // Can be affected
                ProcessSpecialEffect(debuf);

                // Immunity for few seconds
                CanBeHitBySpecialAttack = false;
            }
        }

        /// <summary>
        /// Processes one special effect
        /// </summary>
        void ProcessSpecialEffect(PlayerDebuf debuf)
        {
            // Any other debuf value has no effect.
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
        }

        /// <summary>
        /// Shoots light shot
        /// </summary>
        public void ShootLightShot()
        {
            // Send to drone only when drone is flying
            if (DroneIsFlying && BaseInRangeStopwatch.ElapsedMilliseconds < 1500)
            {
                App.BLEMessage.MwGui.dnb_snd_game = DroneLightShotMessage;
                App.BLEMessage.send_dnb_ir();
            }
        }
        
        /// <summary>
        /// Shoots hevy shot
        /// </summary>
        public void ShootHeavyShot()
        {
            // Send to drone only when drone is flying
            if (DroneIsFlying && BaseInRangeStopwatch.ElapsedMilliseconds < 1500)
            {
                App.BLEMessage.MwGui.dnb_snd_game = DroneHeavyShotMessage;
                App.BLEMessage.send_dnb_ir();
            }
        }

        /// <summary>
        /// Starts all timers for game logic
        /// </summary>
        public void Start()
        {
            // After Dispose the timers are null, so Start and Stop do nothing.
            IRReceiveTimer?.Start();
            BaseShootingTimer?.Start();
        }

        /// <summary>
        /// Stops all timers for game logic
        /// </summary>
        public void Stop()
        {
            IRReceiveTimer?.Stop();
            BaseShootingTimer?.Stop();
        }

        /// <summary>
        /// Stops all timers and reset everything
        /// </summary>
        public void Reset()
        {
            // Only lives are restored. CanShoot, CanBeHitBySpecialAttack and the stopwatch keep
            // their values.
            Stop();
            CurrentLives = GameInfo.PlayerLivesCount;
        }

        /// <summary>
        /// Disposes everything inside
        /// </summary>
        public void Dispose()
        {
            // Fields are nulled after disposal, so a second call does nothing.
            if (IRReceiveTimer != null)
            {
                IRReceiveTimer.Stop();
                IRReceiveTimer.Elapsed -= IRReceiveTimerElapsed;
                IRReceiveTimer.Dispose();
                IRReceiveTimer = null;
            }
            if (BaseShootingTimer != null)
            {
                BaseShootingTimer.Stop();
                BaseShootingTimer.Elapsed -= BaseShootingTimerElapsed;
                BaseShootingTimer.Dispose();
                BaseShootingTimer = null;
            }
            if (ShootDelayTimer != null)
            {
                ShootDelayTimer.Stop();
                ShootDelayTimer.Elapsed -= ShootDelayTimerElapsed;
                ShootDelayTimer.Dispose();
                ShootDelayTimer = null;
            }
            if (BaseInRangeStopwatch != null)
            {
                BaseInRangeStopwatch.Stop();
                BaseInRangeStopwatch = null;
            }
        }
    }

    /// <summary>
    /// Event args when player is hit
    /// </summary>
    public class PlayerHitEventArgs
    {
        /// <summary>
        /// Damage
        /// </summary>
        readonly byte damage;

        /// <summary>
        /// Damage
        /// </summary>
        public byte Damage { get { return damage; } }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="damage">Damage</param>
        public PlayerHitEventArgs(byte damage)
        {
            this.damage = damage;
        }
    }
}
