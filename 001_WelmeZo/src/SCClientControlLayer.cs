/*
 * Client-side screen for a team sharing control of one drone. The constructor starts sending
 * control data through SCClient.Client. A 0.1-second schedule then polls the control types the
 * server has assigned, shows only the matching widgets and writes joystick yaw into the client.
 * Action buttons set flags on the client. Back stops messaging and sending, releases the client
 * from the server and returns to the server search screen.
 */
using System;

using CocosSharp;


namespace WelmeZo
{
    public class SCClientControlLayer : BasicLayer
    {
        SCControlDisplayItem JoystickIcon;

        Joystick ControlJoystick = null;

        DirectionIndicator Indicator;

        ActionButton ActionButton;

        FireButton TopShootButton;

        FireButton BottomShootButton;

        string ServerName;

        public SCClientControlLayer(string name)
        {
            ServerName = name;

            // Sending starts at construction, before the layer is shown. BackspaceClicked is where
            // it stops.
            SCClient.Client.StartSendingDroneControlData();
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            AddBackspaceButton();
            AddInfoButton();

            AddHeader(ServerName + "'s Team");

            JoystickIcon = new SCControlDisplayItem("SHARED CONTROL/icon_yaw_control.png", "Yaw");
            JoystickIcon.Scale = 0.4f;
            JoystickIcon.Position = new CCPoint(180, VisibleBoundsWorldspace.MidY + 150);
            JoystickIcon.Active = true;
            // The icon and joystick start hidden. The scheduled update shows them only while Yaw
            // is in the assigned list.
            JoystickIcon.Visible = false;
            AddChild(JoystickIcon);

            ControlJoystick = new Joystick(false, 127);
            ControlJoystick.Position = new CCPoint(180, VisibleBoundsWorldspace.MidY - 50);
            ControlJoystick.EnableSlot = false;
            ControlJoystick.EnableX = true;
            ControlJoystick.EnableY = false;
            AddChild(ControlJoystick);
            ControlJoystick.SetVisible(false);

            Indicator = new DirectionIndicator();
            Indicator.Position = VisibleBoundsWorldspace.Center + new CCPoint(50, 0);
            Indicator.Scale = 0.9f;
            AddChild(Indicator);

            ActionButton = new ActionButton(false, "ACTION BUTTON/1 BLACK");
            ActionButton.SetPosition(VisibleBoundsWorldspace);
            ActionButton.Visible = false;
            AddChild(ActionButton);

            // TopButton and BottomButton belong to ActionButton, so they disappear with it. These
            // settings are the non-race defaults that SetLayerType reapplies.
            TopShootButton = ActionButton.TopButton;
            TopShootButton.Cooldown = 5;
            TopShootButton.ChangeLogoSprite("MULTIPLAYER GAME/machineGun.png", 1);
            TopShootButton.SetSound("machineGun");
            TopShootButton.Click_ended += ActionAClicked;
            TopShootButton.SetCooldownFinishedSound("gunReloading.mp3");

            BottomShootButton = ActionButton.BottomButton;
            BottomShootButton.Cooldown = 0.5f;
            BottomShootButton.SetSound("CannonLight");
            BottomShootButton.ChangeLogoSprite("MULTIPLAYER GAME/chaosRocket.png", 1);
            BottomShootButton.Click_ended += ActionBClicked;
            BottomShootButton.SetCooldownFinishedSound("rocketReload.mp3");

            // Runs every 0.1 seconds, so server-side changes to assignment, flight state or race
            // mode show up within one tick.
            Schedule((delta) => 
            {
                var controlList = SCClient.Client.ControlTypeList;

                bool rollOn = controlList.Contains(SCControlType.Yaw);
                bool actionAOn = controlList.Contains(SCControlType.ActionA);
                bool actionBOn = controlList.Contains(SCControlType.ActionB);

                // The joystick X value is cast to a byte and written only while Yaw is assigned.
                // Otherwise the client's Yaw is left as it was.
                if (rollOn)
                    SCClient.Client.Yaw = (byte)ControlJoystick.GetPositionX();

                JoystickIcon.Visible = rollOn;
                ControlJoystick.SetVisible(rollOn);

                // While the drone flies, back and info are hidden, so the layer can't be left or
                // paused by the info overlay mid-flight.
                BackspaceButton.Visible = !SCClient.Client.DroneIsFlying;
                InfoButton.Visible = !SCClient.Client.DroneIsFlying;

                Indicator.EnableRoll = controlList.Contains(SCControlType.Roll);
                Indicator.EnablePitch = controlList.Contains(SCControlType.Pitch);

                // The action pair appears if either ActionA or ActionB is assigned.
                ActionButton.Visible = actionAOn || actionBOn;

                SetLayerType(SCClient.Client.IsRace);
            }, 0.1f);
        }

        protected override void BackspaceClicked(object sender, EventArgs e)
        {
            // Leaving runs in this order: stop server messages, stop control data, then free the
            // client from the server before the screen switches.
            SCClient.Client.StopServerMessage();
            SCClient.Client.StopSendingDroneControlData();
            SCClient.Client.FreeClientFromServer();

            ReplaceLayer(new SCSearchLayer());
        }

        void ActionAClicked(object sender, EventArgs e)
        {
            SCClient.Client.ActionA = true;
        }

        void ActionBClicked(object sender, EventArgs e)
        {
            SCClient.Client.ActionB = true;
        }

        /// <summary>
        /// Called on every tick, so cooldown, sound and sprite are reapplied each time. Race mode
        /// leaves only the top button, set up as the rocket with a 0.5-second cooldown. Otherwise
        /// both buttons show, and the top one goes back to the machine gun with a 5-second
        /// cooldown.
        /// </summary>
        void SetLayerType(bool race = false)
        {
            if(race) 
            {
                TopShootButton.Visible = true;
                BottomShootButton.Visible = false;

                TopShootButton.Cooldown = 0.5f;
                TopShootButton.SetSound("CannonLight");
                TopShootButton.ChangeLogoSprite("MULTIPLAYER GAME/chaosRocket.png", 1);
                TopShootButton.SetCooldownFinishedSound("rocketReload.mp3");
            } 
            else
            {
                TopShootButton.Visible = true;
                BottomShootButton.Visible = true;

                TopShootButton.Cooldown = 5;
                TopShootButton.ChangeLogoSprite("MULTIPLAYER GAME/machineGun.png", 1);
                TopShootButton.SetSound("machineGun");
                TopShootButton.SetCooldownFinishedSound("gunReloading.mp3");
            }
        }

        protected override void InfoClicked(object sender, EventArgs e)
        {
            // Added without a z-order. BasicInfoLayer pauses this layer, which also halts the
            // scheduled polling until the overlay closes.
            AddChild(new BasicInfoLayer("CONTROLS", "Use tablet tilting to control directions of drone.\nUse joystick to control rotation.\nBefore start keep the red dot in the middle of the circle!"));
        }

        protected override void NormalDispose()
        {
           
        }
    }
}
