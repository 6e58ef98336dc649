/*
 * Base layer for a drone battle screen, shared by the host and client layers. On entering the
 * scene it builds the time label, countdown label, health bar and buttons, and runs a one-second
 * countdown on the scene scheduler with controls disabled. StartBattle then enables controls and
 * opens a 2 s window in which hits are ignored. A 0.2 s check reads the drone's flying flag,
 * decodes IR hits into heavy or light shots that cost one life and apply a debuff, and ends the
 * battle when the result table reports one alive player or fewer. Ending lands the drone; once it
 * reports not flying, the result table appears and its buttons call the subclass handlers.
 * BattlePlayerStatus serializes one player as '$'-separated fields and a list as '#'-separated
 * records.
 */
using System;
using CocosSharp;
using System.Timers;
using System.Collections.Generic;
using System.Linq;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    public abstract class NewBattleLayer : CCLayer, IGameLayerInterface
    {
        protected Button BackspaceButton;
        protected Button SettingsButton;

        protected ActionButton ActionButton;
        protected FireButton TopShootButton;
        protected FireButton BottomShootButton;

        protected CCLabel CountdownLabel;
        protected TimerLabel TimeLabel;
        protected HealthBar HealthBar;
        protected BattleTable ResultTable;

        /// <summary>
        /// This reads true before AddAssets creates the health bar, so a status sent before the
        /// layer enters a scene reports the player alive.
        /// </summary>
        protected bool PlayerAlive { get { return HealthBar == null || HealthBar.CurrentHealth > 0; } }

        protected System.Timers.Timer CheckGameTimer;
        protected System.Timers.Timer CountdownTimer;
        /// <summary>
        /// Counts 3, 2, 1, 0 ("START"), then -1, at which point the battle starts.
        /// </summary>
        private int secondsLeft = 3;
        protected BattleGameInfo GameInfo;
        protected BattlePlayerStatus PlayerStatus;

        protected bool DroneIsFlying;
        protected bool FreezeActive;
        protected bool BattleInProgress;
        protected bool CanBeHit;
        protected float HitValue;
        /// <summary>
        /// Holds the color from the most recent decoded IR message. It is copied into KilledBy only
        /// when health reaches zero.
        /// </summary>
        private CCColor3B LastShooter;
        /// <summary>
        /// Black serves as the "no killer yet" value, both here and in the initial PlayerStatus.
        /// </summary>
        protected CCColor3B KilledBy;
        protected byte DroneTopShootMessage;
        protected byte DroneBottomShootMessage;

        private int OriginalMaximumTilt;
        /// <summary>
        /// The global tilt limit is raised for the battle. The saved OriginalMaximumTilt is written
        /// back in ScheduleAddingTable and PopOut.
        /// </summary>
        private const int BattleMaximumTilt = 40;
        private int MachineGunBulletsFired;
        /// <summary>
        /// The number of IR shots in one machine-gun burst from the top button.
        /// </summary>
        private const int MachineGunBulletsAmount = 8;

        protected abstract void HandleBackspaceClick(object sender, EventArgs e);
        protected abstract void HandleTryAgainClick(object sender, EventArgs e);
        protected abstract void HandleNextClick(object sender, EventArgs e);

        protected NewBattleLayer(BattleGameInfo gameInfo)
        {
            GameInfo = gameInfo;

            // The shot builders return bit strings, which are parsed in base 2 into the single
            // byte later sent over BLE. Convert.ToByte throws on characters other than 0 and 1 or
            // on values above 255.
            DroneTopShootMessage = Convert.ToByte(DroneMessage.CreateHeavyShot(GlobalVariables.CurrentPlayer.GetColor()), 2); ;
            DroneBottomShootMessage = Convert.ToByte(DroneMessage.CreateLightShot(GlobalVariables.CurrentPlayer.GetColor()), 2);

            // The status starts alive with the player's full lives and Black as the killer color.
            // The subclasses refresh it from the health bar every 200 ms.
            PlayerStatus = new BattlePlayerStatus(GlobalVariables.CurrentPlayer.Name, true, GlobalVariables.CurrentPlayer.GetColor(), CCColor3B.Black, GameInfo.Lives);

            BattleInProgress = false;
            SetupTimers();

            OriginalMaximumTilt = GlobalVariables.CurrentPlayer.MaximalTilt;
            // This changes the shared player settings, so every exit path must restore
            // OriginalMaximumTilt.
            GlobalVariables.CurrentPlayer.MaximalTilt = BattleMaximumTilt;

            ResultTable = new BattleTable(GameInfo);
            // Percent of health per life, for example 4 lives give 25. Because this is float
            // division, 0 lives gives infinity rather than an exception.
            HitValue = 100.0f / GameInfo.Lives;
            KilledBy = CCColor3B.Black;
        }

        private void SetupTimers()
        {
            CheckGameTimer = new System.Timers.Timer();
            CheckGameTimer.Interval = 200;
            CheckGameTimer.Elapsed += GameTimerElapsed;

            CountdownTimer = new System.Timers.Timer();
            CountdownTimer.Interval = 1000;
            CountdownTimer.Elapsed += CountdownElapsed;
        }

        /// <summary>
        /// ScheduleGameCheck calls this every 0.2 s with null arguments.
        /// </summary>
        protected virtual void GameTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // The flag is captured before check_game runs, and IR hits are processed only while
            // the drone reports flying.
            DroneIsFlying = (App.BLEMessage.MwGui.isFlying == 1);
            App.BLEMessage.check_game();
            if (DroneIsFlying)
            {
                ProcessIRMessageReceived();
            }

            // BattleInProgress keeps this from firing during the countdown or after the end, when
            // the table may already show one survivor.
            if (ResultTable.GetNumberOfAlivePlayers() <= 1 && BattleInProgress)
            {
                EndBattle();
            }
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            AddAssets();
            AddButtons();

            // Shows the shared control screen in its multiplayer form before the countdown
            // disables the joystick.
            GlobalVariables.ControlScreenLayer.PopInForMultiplayer();

            StartCountdown();

            // The scene scheduler drives the game check and button hiding on the main loop, every
            // 0.2 s and 0.25 s.
            Schedule(ScheduleGameCheck, 0.2f);
            Schedule(ScheduleButtonHiding, 0.25f);
        }

        protected virtual void AddAssets()
        {
            TimeLabel = new TimerLabel("00:00:00", "fonts/Montserrat-SemiBold.ttf", 45);
            TimeLabel.AnchorPoint = new CCPoint(0.0f, 0.5f);
            // The left anchor with x moved back by half the initial width centers "00:00:00";
            // longer text grows to the right.
            TimeLabel.Position = new CCPoint(VisibleBoundsWorldspace.MidX - TimeLabel.ContentSize.Width / 2, VisibleBoundsWorldspace.MaxY - 100);
            AddChild(TimeLabel);

            CountdownLabel = LabelCreator.CreateLabel("3", "fonts/Montserrat-SemiBold.ttf", 45, CCTextAlignment.Center);
            CountdownLabel.Position = VisibleBoundsWorldspace.Center;
            CountdownLabel.Color = CCColor3B.Green;
            AddChild(CountdownLabel);

            HealthBar = new HealthBar(GameInfo.Lives);
            HealthBar.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MaxY - 50);
            AddChild(HealthBar);
        }

        private void AddButtons()
        {
            BackspaceButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon,
                                                            "images/APKA DATA/BUTTON ICONS/exit", 1f);
            BackspaceButton.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 45,
                                                   VisibleBoundsWorldspace.MaxY - 55);
            AddChild(BackspaceButton);
            BackspaceButton.Click_ended += HandleBackspaceClick;

            SettingsButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/settings", 1f);
            SettingsButton.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 45,
                                                  VisibleBoundsWorldspace.MaxY - 55);
            SettingsButton.Click_ended += HandleSettingsClick;
            AddChild(SettingsButton);

            ActionButton = new ActionButton(false, "ACTION BUTTON/1 BLACK");
            ActionButton.SetPosition(VisibleBoundsWorldspace);
            AddChild(ActionButton);

            TopShootButton = ActionButton.TopButton;
            // The machine gun can fire again after 5 s, and the rocket after 0.5 s.
            TopShootButton.Cooldown = 5f;
            TopShootButton.ChangeLogoSprite("MULTIPLAYER GAME/machineGun.png", 1.0f);
            TopShootButton.SetSound("machineGun");
            TopShootButton.Click_ended += HandleTopShootButtonClicked;
            TopShootButton.SetCooldownFinishedSound("gunReloading.mp3");

            BottomShootButton = ActionButton.BottomButton;
            BottomShootButton.Cooldown = 0.5f;
            BottomShootButton.SetSound("CannonLight");
            BottomShootButton.ChangeLogoSprite("MULTIPLAYER GAME/chaosRocket.png", 1.0f);
            BottomShootButton.Click_ended += HandleBottomShootButtonClicked;
            BottomShootButton.SetCooldownFinishedSound("rocketReload.mp3");

            // When a remote controller server is running and its control list lacks ActionA or
            // ActionB, each missing action is bound to the matching shot. The on-screen action
            // button is hidden if either one is bound. MyDispose clears these bindings.
            if (SCServer.Server != null)
            {
                var action1 = !SCServer.Server.ControlTypeList.Contains(SCControlType.ActionA);
                var action2 = !SCServer.Server.ControlTypeList.Contains(SCControlType.ActionB);
                if (action1 || action2)
                {
                    if (action1)
                        SCServer.Server.Values.ActionA = () => HandleTopShootButtonClicked(null, null);
                    
                    if (action2)
                        SCServer.Server.Values.ActionB = () => HandleBottomShootButtonClicked(null, null);
                    
                    ActionButton.Visible = false;
                }
            }
        }

        private void HandleTopShootButtonClicked(object sender, EventArgs e)
        {
            // Shots are allowed only while the last game check saw the drone flying.
            if (DroneIsFlying)
            {
                StartMachineGun();
                Console.WriteLine("MACHINE GUN STARTED");
            }
        }

        private void HandleBottomShootButtonClicked(object sender, EventArgs e)
        {
            if (DroneIsFlying)
            {
                App.BLEMessage.MwGui.dnb_snd_game = DroneBottomShootMessage;
                App.BLEMessage.send_dnb_ir();
                Console.WriteLine("CHAOS ROCKET");
            }
        }

        private void StartMachineGun()
        {
            MachineGunBulletsFired = 0;
            // The burst is driven by the scene scheduler every 0.25 s; ScheduleMachineGun counts
            // the shots and stops itself.
            Schedule(ScheduleMachineGun, 0.25f);
        }

        private void ScheduleMachineGun(float delta)
        {
            // Calls 1 to 8 see counts 0 to 7 and send a shot if the drone is flying. Call 9 sees 8
            // and unschedules. A burst therefore lasts about 2 s, and shots missed while landed
            // are not made up.
            if (MachineGunBulletsFired < MachineGunBulletsAmount)
            {
                if (DroneIsFlying)
                {
                    App.BLEMessage.MwGui.dnb_snd_game = DroneTopShootMessage;
                    App.BLEMessage.send_dnb_ir();
                }
            }
            else
            {
                Unschedule(ScheduleMachineGun);
            }

            MachineGunBulletsFired++;
        }

        private void HandleSettingsClick(object sender, EventArgs e)
        {
            AddChild(new SettingsLayer(true), 1000);
        }

        protected virtual void ProcessIRMessageReceived()
        {
            byte messageReceived = App.BLEMessage.MwGui.dnb_rcv_game;
            // The byte becomes an 8-character binary string, for example 37 becomes "00100101".
            // Index 2 is the bit worth 32.
            string binaryMessageReceived = Convert.ToString(messageReceived, 2).PadLeft(8, '0');

            // Only messages with that bit set are treated as shots; all other received bytes are
            // ignored.
            if (binaryMessageReceived[2] == '1')
            {
                DroneMessage droneMessage = IRMessage.GenerateDroneMessage(binaryMessageReceived);
                // LastShooter is updated even when the hit is then ignored because of the cooldown
                // or the battle state.
                LastShooter = droneMessage.DroneColor;
                ProcessDroneMessage(droneMessage);
            }
        }

        protected void ProcessDroneMessage(DroneMessage message)
        {
            // Hits count only after StartBattle's 2 s grace and while the battle runs. A light
            // shot reopens a 1 s grace period, and a heavy shot does not.
            if (message != null && CanBeHit && BattleInProgress)
            {
                if (message.HeavyShot)
                {
                    ProcessHeavyShot();
                }
                else if (!message.HeavyShot)
                {
                    ProcessLightShot();
                }
            }
        }

        private void ProcessHeavyShot()
        {
            // Both shot types cost one life; they differ only in the configured debuff and in the
            // cooldown.
            ProcessHit(-1);
            ProcessHitEffect(GameInfo.TopAction);
        }

        private void ProcessLightShot()
        {
            ProcessHit(-1);
            ProcessHitEffect(GameInfo.BottomAction);
            StartHitCooldown(1f);
        }

        private void ProcessHit(int damage)
        {
            GlobalVariables.AudioEngine.PlaySound("Explosion_2.mp3");
            DroneDevice.SetDroneEffect(new HitLedEffect());
            HealthBar.ChangeHealth(damage);

            // At zero health the shooter is recorded as the killer, the countdown label is reused
            // for a landing prompt, and the battle ends.
            if (HealthBar.CurrentHealth <= 0)
            {
                KilledBy = LastShooter;
                Speaker.speak(AppResources.YourDroneWasDestroyed);
                CountdownLabel.Scale = 0.5f;
                CountdownLabel.Color = CCColor3B.White;
                // The localized text stores line breaks as a backslash and n, and these are turned
                // into real line breaks here.
                CountdownLabel.Text = AppResources.DroneDestroyedLandNow.Replace("\\n", "\n").ToUpper();
                EndBattle();
            }
        }

        private void ProcessHitEffect(PlayerDebuf debuf)
        {
            // Drop and None have no drone effect, so such a hit only costs a life.
            switch (debuf)
            {
                case PlayerDebuf.Freeze:
                    DroneDevice.FreezeDrone(1000);
                    break;
                case PlayerDebuf.Rotate:
                    DroneDevice.RotateBy(180);
                    break;
                case PlayerDebuf.Flip:
                    DroneDevice.DoFlip(Flip.Back);
                    break;
                case PlayerDebuf.Kick:
                    DroneDevice.KickDrone(500);
                    break;
                case PlayerDebuf.MachineGun:
                    DroneDevice.StartMachineGunHit();
                    break;
                case PlayerDebuf.Drop:
                    break;
                case PlayerDebuf.None:
                    break;
            }
        }

        private void StartHitCooldown(float duration)
        {
            CanBeHit = false;
            // CanBeHit stays false until the one-shot reset runs after the given number of
            // seconds.
            ScheduleOnce(ScheduleHitCooldownReset, duration);
        }

        private void ScheduleHitCooldownReset(float delta)
        {
            CanBeHit = true;
        }

        protected void StartCountdown()
        {
            // The label starts at "3", so the first tick after 1 s shows "2". The battle starts on
            // the fourth tick, about 4 s after this call.
            Schedule(ScheduleCountdown, 1f);
            DisableControls();
            GlobalVariables.AudioEngine.PlaySound("Countdown.mp3");
        }

        private void ScheduleGameCheck(float delta)
        {
            GameTimerElapsed(null, null);
        }

        private void ScheduleCountdown(float delta)
        {
            CountdownElapsed(null, null);
        }

        private void CountdownElapsed(object sender, ElapsedEventArgs e)
        {
            secondsLeft--;
            CountdownLabel.Text = secondsLeft.ToString();

            // A value of 0 shows the start word instead of "0".
            if (secondsLeft == 0)
            {
                CountdownLabel.Text = AppResources.Start.ToUpper();
            }

            // On the tick after "START" the label is cleared, the countdown unschedules itself and
            // the battle begins.
            if (secondsLeft == -1)
            {
                CountdownLabel.Text = string.Empty;
                CountdownTimer.Stop();
                CountdownTimer.Elapsed -= CountdownElapsed;
                Unschedule(ScheduleCountdown);
                StartBattle();
            }
        }

        protected virtual void StartBattle()
        {
            BattleInProgress = true;
            // Gives a 2 s window after the start in which incoming hits are ignored.
            StartHitCooldown(2f);
            // Only DisableEnabling is cleared here; whether the joystick itself becomes active
            // again is left to the joystick.
            EnableControls();

            // Takes off automatically when the player uses auto altitude.
            if (GlobalVariables.CurrentPlayer.Autoaltitude)
            {
                GlobalVariables.ControlScreenLayer.joystick.StartAutoStart();
            }

            TimeLabel.startTimer();
        }

        protected virtual void EndBattle()
        {
            // ProcessHit and the game check can both call this, and only the first call acts.
            if (BattleInProgress)
            {
                App.BLEMessage.RollNitro = 0;
                BattleInProgress = false;
                TimeLabel.stopTimer();

                // Polls every 0.1 s until the drone reports it has landed; DroneIsFlying is
                // refreshed only by the game check.
                Schedule(ScheduleAddingTable, 0.1f);

                GlobalVariables.ControlScreenLayer.joystick.StartAutoLanding();
            }
        }

        private void ScheduleAddingTable(float delta)
        {
            if (!DroneIsFlying)
            {
                AddChild(ResultTable);

                // The subclass exit handlers for try again and next become reachable only here,
                // after the drone is down.
                ResultTable.TryAgainButton.Click_ended += HandleTryAgainClick;
                ResultTable.NextButton.Click_ended += HandleNextClick;

                // Controls are disabled again once landed, and the raised tilt limit is restored.
                DisableControls();
                GlobalVariables.CurrentPlayer.MaximalTilt = OriginalMaximumTilt;

                Unschedule(ScheduleAddingTable);
            }
        }

        private void DisableControls()
        {
            // Sets both joystick flags. EnableControls clears only DisableEnabling and leaves
            // IsEnable false.
            GlobalVariables.ControlScreenLayer.joystick.DisableEnabling = true;
            GlobalVariables.ControlScreenLayer.joystick.IsEnable = false;

            if (GlobalVariables.CurrentPlayer.Autoaltitude)
            {
                GlobalVariables.ControlScreenLayer.joystick.AutoStartButton.Disable();
                GlobalVariables.ControlScreenLayer.joystick.AutoStartButton.ForibidenAction = true;
            }
        }

        private void EnableControls()
        {
            GlobalVariables.ControlScreenLayer.joystick.DisableEnabling = false;

            if (GlobalVariables.CurrentPlayer.Autoaltitude)
            {
                GlobalVariables.ControlScreenLayer.joystick.AutoStartButton.ForibidenAction = false;
            }
        }

        public void PopIn()
        {

        }

        /// <summary>
        /// ReplaceLayer calls this on every game layer it removes. It undoes the global changes
        /// this layer made, then removes and disposes it.
        /// </summary>
        public void PopOut()
        {
            App.BLEMessage.RollNitro = 0;
            GlobalVariables.CurrentPlayer.MaximalTilt = OriginalMaximumTilt;
            GlobalVariables.AudioEngine.StopPlayingSounds();
            EnableControls();
            RemoveFromParent();
            MyDispose();
        }

        public void Reset()
        {

        }

        protected virtual void ReplaceLayer(CCLayer newlayer)
        {
            // The list is a snapshot because PopOut removes each layer from the scene while the
            // loop is running.
            foreach (IGameLayerInterface child in GlobalVariables.ControlCocosSharpScene.Children.OfType<IGameLayerInterface>().ToList())
            {
                // Every game layer except the new one is popped out, this layer included, which
                // disposes it.
                if (child != newlayer)
                {
                    child.PopOut();
                }
            }

            // Prevents adding the new layer a second time when it is already a child of the scene.
            if (!GlobalVariables.ControlCocosSharpScene.Children.Contains(newlayer))
            {
                GlobalVariables.ControlCocosSharpScene.AddChild(newlayer);
            }
        }

        public virtual void MyDispose()
        {
            // Clears the remote action bindings so they no longer call into this layer.
            if (SCServer.Server != null)
            {
                SCServer.Server.Values.ActionA = null;
                SCServer.Server.Values.ActionB = null;
            }

            // Both base timers are stopped and detached before the node itself is disposed.
            CheckGameTimer.Stop();
            CheckGameTimer.Elapsed -= GameTimerElapsed;
            CheckGameTimer.Dispose();
            CheckGameTimer = null;

            CountdownTimer.Stop();
            CountdownTimer.Elapsed -= CountdownElapsed;
            CountdownTimer.Dispose();
            CountdownTimer = null;

            GameInfo = null;

            Dispose();
        }

        private void ScheduleButtonHiding(float delta)
        {
            // The exit and settings buttons are hidden only while the BLE link is connected and
            // the drone reports flying; this is checked every 0.25 s.
            if (App.BluetoothLE.Connected && App.BLEMessage.MwGui.isFlying == 1)
            {
                BackspaceButton.Visible = false;
                SettingsButton.Visible = false;
            }
            else
            {
                BackspaceButton.Visible = true;
                SettingsButton.Visible = true;
            }
        }
    }

    /// <summary>
    /// One player's battle state as sent between host and clients. Setters are private, so only the
    /// constructor and Update change it.
    /// </summary>
    public class BattlePlayerStatus
    {
        public string Name { get; private set; }
        public bool Alive { get; private set; } = true;
        public CCColor3B Color { get; private set; }
        public CCColor3B KilledBy { get; private set; }
        public int CurrentLives { get; private set; }

        public BattlePlayerStatus(string name, bool alive, CCColor3B color, CCColor3B killColor, int currentLives)
        {
            Name = name;
            Alive = alive;
            Color = color;
            KilledBy = killColor;
            CurrentLives = currentLives;
        }

        public void Update(bool alive, CCColor3B killedBy, int currentLives)
        {
            Alive = alive;
            KilledBy = killedBy;
            CurrentLives = currentLives;
        }

        /// <summary>
        /// Produces "BattlePlayerStatus$" followed by the name, alive flag, own color, killer color
        /// and lives, joined by '$'. Example: "BattlePlayerStatus$Red$True$255,0,0$0,0,0$3".
        /// </summary>
        public string ToDataMessage()
        {
            string dataMessage = "BattlePlayerStatus" + '$';
            dataMessage += Name + '$';
            dataMessage += Alive.ToString() + '$';
            dataMessage += Color.R + "," + Color.G + "," + Color.B + '$';
            dataMessage += KilledBy.R + "," + KilledBy.G + "," + KilledBy.B + '$';
            dataMessage += CurrentLives;
            return dataMessage;
        }

        public static BattlePlayerStatus DataMessageToBattlePlayerStatus(string message)
        {
            // The check is ordinal, so a "BattlePlayersStatus" list message fails here, because
            // 's' differs from 'S'.
            if (message.StartsWith("BattlePlayerStatus", StringComparison.Ordinal))
            {
                var split = message.Split('$');
                // Fewer than six fields give null; extra fields are ignored.
                if (split.Length < 6)
                {
                    return null;
                }

                var name = split[1];
                bool alive;
                // bool.TryParse accepts "True" and "False" in any letter case, matching
                // Alive.ToString().
                if (!bool.TryParse(split[2], out alive))
                {
                    return null;
                }

                CCColor3B color;
                if (!TryParseColor(split[3], out color))
                {
                    return null;
                }

                CCColor3B killColor;
                if (!TryParseColor(split[4], out killColor))
                {
                    return null;
                }

                int lives;
                if (!int.TryParse(split[5], out lives))
                {
                    return null;
                }
                
                return new BattlePlayerStatus(name, alive, color, killColor, lives);
            }

            return null;
        }

        /// <summary>
        /// Parses "R,G,B", so "255,0,0" gives red. Fewer than three parts or a value outside 0 to
        /// 255 returns false, with color left Black.
        /// </summary>
        private static bool TryParseColor(string text, out CCColor3B color)
        {
            color = CCColor3B.Black;
            var parts = text.Split(',');
            byte r, g, b;
            if (parts.Length < 3 || !byte.TryParse(parts[0], out r) || !byte.TryParse(parts[1], out g) || !byte.TryParse(parts[2], out b))
            {
                return false;
            }

            color = new CCColor3B(r, g, b);
            return true;
        }

        public static string RacePlayerStatusListToDataMessage(List<BattlePlayerStatus> inputList)
        {
            // Two players give "BattlePlayersStatus#<record1>#<record2>#", ending with a trailing
            // '#'.
            string dataMessage = "BattlePlayersStatus#";
            for (int i = 0; i < inputList.Count; i++)
            {
                dataMessage += inputList[i].ToDataMessage() + "#";
            }

            return dataMessage;
        }

        public static List<BattlePlayerStatus> DataMessageToRacePlayersStatus(string message)
        {
            var playerStatusList = new List<BattlePlayerStatus>();
            // Returns null only for a wrong prefix; a valid header with no players gives an empty
            // list.
            if (message.StartsWith("BattlePlayersStatus", StringComparison.Ordinal))
            {
                var splitted = message.Split('#');
                // Index 0 is the header and the last element is the empty string after the
                // trailing '#', so both are skipped. Records that fail to parse are dropped.
                for (int i = 1; i < splitted.Length - 1; i++)
                {
                    var playerStatus = DataMessageToBattlePlayerStatus(splitted[i]);
                    if (playerStatus != null)
                    {
                        playerStatusList.Add(playerStatus);
                    }
                }

                return playerStatusList;
            }

            return null;
        }
    }
}
