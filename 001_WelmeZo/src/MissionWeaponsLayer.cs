/*
 * Defines purchasable weapon and effect tricks. Each is a serializable TrickBase subclass with a
 * name, cost, description and button logo, and its ClickEndedActionEvent acts on the drone through
 * App.BLEMessage. The weapons place an IR code from FreeFlightWeapons.GetIRMessageValue in
 * MwGui.dnb_snd_game and then call send_dnb_ir, so the value is set before each send.
 * WeaponMachineGun repeats that send on a timer, and JumpEffect sets a nitro value that a one-shot
 * timer clears. Those timers are NonSerialized, and each class treats a null timer field as
 * meaning nothing is running.
 */
using System;
using System.Timers;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    [Serializable]
    public class WeaponMachineGun : TrickBase
    {
        // Timer
        [NonSerialized]
        int Counter;
        /// <summary>
        /// Being NonSerialized, a deserialized instance starts with a null timer and a zero
        /// counter, which is the idle state.
        /// </summary>
        [NonSerialized]
        System.Timers.Timer MachineGunTimer;

        // Abstract propoaties
        public override string TrickName { get; } = nameof(WeaponMachineGun);
        public WeaponMachineGun(): base() { }
        public override int Cost { get { return 3000; } }
        public override string Description { get { return AppResources.MachineGunWeapon.ToUpper(); } }
        public override string ButtonLogo { get { return "images/MissionSystemImages/TrickLogos/weaponMachineGun.png"; } }

        public override void ClickEndedActionEvent(object sender, EventArgs args)
        {
            // A non-null timer means a burst is running, so clicks during a burst are ignored.
            // This check reads the raw isFlying byte for 1, whereas the other weapons read
            // IsFlying.
            if (MachineGunTimer == null && App.BLEMessage.MwGui.isFlying == 1)
            {
                GlobalVariables.AudioEngine.PlaySound("machineGun.mp3");

                Counter = 0;
                // The timer fires every 250 ms, and each tick sends one IR shot, so a full burst
                // is 8 shots over about 2 seconds.
                MachineGunTimer = new System.Timers.Timer(250);
                MachineGunTimer.AutoReset = true;
                MachineGunTimer.Elapsed += MachineGunTimerElapsed;
                MachineGunTimer.Start();
            }
        }

        void MachineGunTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // The count goes up before the send, so the eighth tick still sends its shot before
            // the teardown below.
            Counter++;
            App.BLEMessage.MwGui.dnb_snd_game = FreeFlightWeapons.GetIRMessageValue(PlayerDebuf.MachineGun);
            App.BLEMessage.send_dnb_ir();

            // The null check allows for DisableTrick having already cleared the timer. Setting the
            // field back to null lets a later click start a new burst.
            if (Counter >= 8 && MachineGunTimer != null)
            {
                MachineGunTimer.Stop();
                MachineGunTimer.Elapsed -= MachineGunTimerElapsed;
                MachineGunTimer.Dispose();
                MachineGunTimer = null;
            }
        }

        /// <summary>
        /// Cuts a running burst short and resets the count; when no burst is running, it does
        /// nothing.
        /// </summary>
        public override void DisableTrick()
        {
            if (MachineGunTimer != null)
            {
                Counter = 0;
                MachineGunTimer.Stop();
                MachineGunTimer.Elapsed -= MachineGunTimerElapsed;
                MachineGunTimer.Dispose();
                MachineGunTimer = null;
            }
        }
    }

    [Serializable]
    public class WeaponFlip : TrickBase
    {
        // Abstract propoaties
        public override string TrickName { get; } = nameof(WeaponFlip);
        public WeaponFlip() : base() { }
        public override int Cost { get { return 9000; } }
        public override string Description { get { return AppResources.FlipWeapon.ToUpper(); } }
        public override string ButtonLogo { get { return "images/MissionSystemImages/TrickLogos/weaponFlip.png"; } }

        public override void ClickEndedActionEvent(object sender, EventArgs args)
        {
            // The sound and the IR code only go out while the drone reports that it is flying;
            // otherwise the click has no effect.
            if (App.BLEMessage.MwGui.IsFlying)
            {
                GlobalVariables.AudioEngine.PlaySound("CannonLight.mp3");
                // The IR code is stored in dnb_snd_game before send_dnb_ir is called; Freeze, Kick
                // and Rotate below follow the same order with their own PlayerDebuf value.
                App.BLEMessage.MwGui.dnb_snd_game = FreeFlightWeapons.GetIRMessageValue(PlayerDebuf.Flip);
                App.BLEMessage.send_dnb_ir();
            }
        }

        /// <summary>
        /// There is nothing to stop, because each click sends a single code.
        /// </summary>
        public override void DisableTrick()
        {
            
        }
    }


    [Serializable]
    public class WeaponFreeze : TrickBase
    {
        // Abstract propoaties
        public override string TrickName { get; } = nameof(WeaponFreeze);
        public WeaponFreeze() : base() { }
        public override int Cost { get { return 6000; } }
        public override string Description { get { return AppResources.FreezeWeapon.ToUpper(); } }
        public override string ButtonLogo { get { return "images/MissionSystemImages/TrickLogos/weaponFreeze.png"; } }

        public override void ClickEndedActionEvent(object sender, EventArgs args)
        {
            if (App.BLEMessage.MwGui.IsFlying)
            {
                GlobalVariables.AudioEngine.PlaySound("CannonLight.mp3");
                App.BLEMessage.MwGui.dnb_snd_game = FreeFlightWeapons.GetIRMessageValue(PlayerDebuf.Freeze);
                App.BLEMessage.send_dnb_ir();
            }
        }

        public override void DisableTrick()
        {

        }
    }

    [Serializable]
    public class WeaponKick : TrickBase
    {
        // Abstract propoaties
        public override string TrickName { get; } = nameof(WeaponKick);
        public WeaponKick() : base() { }
        public override int Cost { get { return 7000; } }
        public override string Description { get { return AppResources.KickWeapon.ToUpper(); } }
        public override string ButtonLogo { get { return "images/MissionSystemImages/TrickLogos/weaponKick.png"; } }

        public override void ClickEndedActionEvent(object sender, EventArgs args)
        {
            if (App.BLEMessage.MwGui.IsFlying)
            {
                GlobalVariables.AudioEngine.PlaySound("CannonLight.mp3");
                App.BLEMessage.MwGui.dnb_snd_game = FreeFlightWeapons.GetIRMessageValue(PlayerDebuf.Kick);
                App.BLEMessage.send_dnb_ir();
            }
        }

        public override void DisableTrick()
        {

        }
    }

    [Serializable]
    public class WeaponRotate : TrickBase
    {
        // Abstract propoaties
        public override string TrickName { get; } = nameof(WeaponRotate);
        public WeaponRotate() : base() { }
        public override int Cost { get { return 12000; } }
        public override string Description { get { return AppResources.RotateWeapon.ToUpper(); } }
        public override string ButtonLogo { get { return "images/MissionSystemImages/TrickLogos/weaponRotate.png"; } }

        public override void ClickEndedActionEvent(object sender, EventArgs args)
        {
            if (App.BLEMessage.MwGui.IsFlying)
            {
                GlobalVariables.AudioEngine.PlaySound("CannonLight.mp3");
                App.BLEMessage.MwGui.dnb_snd_game = FreeFlightWeapons.GetIRMessageValue(PlayerDebuf.Rotate);
                App.BLEMessage.send_dnb_ir();
            }
        }

        public override void DisableTrick()
        {

        }
    }


    [Serializable]
    public class JumpEffect : TrickBase
    {
        // ---------------------------------------------------------------
        // Timers
        // ---------------------------------------------------------------
        [NonSerialized]
        System.Timers.Timer ResetTimer;

        // Abstract propoaties
        public override int Cost { get { return 10000; } }
        /// <summary>
        /// Unlike the weapons, the description is a fixed string rather than a localized resource,
        /// and TrickName is "Jump" rather than the class name.
        /// </summary>
        public override string Description { get { return "Jump with drone"; } }
        public override string ButtonLogo { get { return "images/MissionSystemImages/TrickLogos/rotate360.png"; } }
        public override string TrickName { get; } = "Jump";
        public JumpEffect() : base() { }

        public override void ClickEndedActionEvent(object sender, EventArgs args)
        {
            // A non-null ResetTimer means a jump is already in progress, so further clicks are
            // ignored until the timer fires.
            if (ResetTimer == null)
            {
                // In autoaltitude and hover mode the drone is pushed down by gravity, drone need more nitro to rise up
                if (GlobalVariables.CurrentPlayer.Autoaltitude)
                    App.BLEMessage.VerticalNitro = 254;
                else
                    App.BLEMessage.ThrottleNitro = 254;

                // Reset throttle so drone does not continue to rise up 
                ResetTimer = new System.Timers.Timer(500);
                // One-shot timer: it fires once, 500 ms after the nitro value is set.
                ResetTimer.AutoReset = false;
                ResetTimer.Elapsed += ResetTimerElapsed;

                ResetTimer.Start();
            }
        }

        void ResetTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Both nitro values are cleared whichever one was raised, so a change to Autoaltitude
            // between the click and the reset still leaves neither one set.
            App.BLEMessage.VerticalNitro = 0;
            App.BLEMessage.ThrottleNitro = 0;

            // Delele timer
            ResetTimer.Stop();
            // Unsubscribing, disposing and nulling the field lets the next click start a new jump.
            ResetTimer.Elapsed -= ResetTimerElapsed;
            ResetTimer.Dispose();
            ResetTimer = null;
        }

        /// <summary>
        /// A pending reset is left running, so its timer still clears the nitro when it fires.
        /// </summary>
        public override void DisableTrick()
        {

        }
    }
}
