/*
 * Shows the endless-mode screen where the player picks drone control or on-device control, and
 * then swaps itself for the next layer. AddedToScene builds the title and buttons and then slides
 * them in. Either choice sets GlobalVariables.EndlessDroneControl and calls PopOut, which reverses
 * the stored entry actions and fades the title out. Once the fade ends, a callback removes this
 * layer and adds the new one to the shared scene. A scheduled callback enables the drone button
 * only while Bluetooth LE is connected.
 */
using System;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    public class ChooseControlEndlessGameLayer : CCLayer, IGameLayerInterface
    {
        private Button BackspaceButton;

        private Button DroneControlButton;
        private CCLabel DroneControlLabel;
        private Button DeviceControlButton;
        private CCLabel DeviceControlLabel;

        private CCLabel ChooseControlLabel;

        /// <summary>
        /// Entry actions kept by PopIn so that PopOut can play their reverses; PopOut needs PopIn
        /// to have run first.
        /// </summary>
        private CCFiniteTimeAction LeftAction;
        private CCFiniteTimeAction RightAction;
        private float TimeToTake = 0.25f;
        /// <summary>
        /// Set once by PopOut so that later clicks do nothing and the drone button stays disabled.
        /// </summary>
        private bool IsPoppingOut;

        public ChooseControlEndlessGameLayer()
        {
            // Scheduled with a first delay of 0.1 seconds.
            Schedule(ScheduleConnection, firstTime: 0.1f);
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            // This order matters because PopIn moves and animates the label and buttons these
            // calls create.
            AddAssets();
            AddButtons();
            PopIn();
            AppAnalytics.SetScreenName("ChooseControlEndlessScene");
        }

        private void AddAssets()
        {
            ChooseControlLabel = LabelCreator.CreateLabel(AppResources.ChooseController.ToUpper(),
                "fonts/Montserrat-SemiBold.ttf", 45, CCTextAlignment.Center);
            ChooseControlLabel.Position = new CCPoint(VisibleBoundsWorldspace.MidX,
                VisibleBoundsWorldspace.MaxY - 50);
            // Starts invisible so the fade-in in PopIn reveals it.
            ChooseControlLabel.Opacity = 0;
            AddChild(ChooseControlLabel);
        }

        public void Reset()
        {
        }

        private void AddButtons()
        {
            BackspaceButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon,"images/APKA DATA/BUTTON ICONS/exit", 1f);
            BackspaceButton.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 45, VisibleBoundsWorldspace.MaxY - 55);
            BackspaceButton.Click_ended += HandleBackspaceClick;
            AddChild(BackspaceButton);

            // Each button sits 180 units either side of centre. With MidX 568, drone is at 388 and
            // device at 748; each label sits 150 below its button.
            float moveBy = 180;

            DroneControlButton =  new Button("images/HDGraphic/PickNumberLabel/dron_farba_outline");
            DroneControlButton.Scale = 0.5f;
            DroneControlButton.Position = new CCPoint(VisibleBoundsWorldspace.MidX - moveBy, VisibleBoundsWorldspace.MidY);
            DroneControlButton.Click_ended += HandleDroneControlClick;
            AddChild(DroneControlButton);

            DroneControlLabel = LabelCreator.CreateLabel(AppResources.DroneControl.ToUpper(),
                "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Center);
            DroneControlLabel.Position = new CCPoint(DroneControlButton.PositionX,
                DroneControlButton.PositionY - 150);
            AddChild(DroneControlLabel);

            DeviceControlButton = new Button("images/HDGraphic/phone");
            DeviceControlButton.Scale = 0.5f;
            DeviceControlButton.Position = new CCPoint(VisibleBoundsWorldspace.MidX + moveBy, VisibleBoundsWorldspace.MidY);
            DeviceControlButton.Click_ended += HandleDeviceControlClick;
            AddChild(DeviceControlButton);

            DeviceControlLabel = LabelCreator.CreateLabel(AppResources.DeviceControl.ToUpper(),
                "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Center);
            DeviceControlLabel.Position = new CCPoint(DeviceControlButton.PositionX,
                DeviceControlButton.PositionY - 150);
            AddChild(DeviceControlLabel);
        }

        private void HandleBackspaceClick(object sender, EventArgs args)
        {
            PopOut(new ChooseSinglePlayerGameLayer());
        }

        private void HandleDroneControlClick(object sender, EventArgs e)
        {
            // Disabling the clicked button stops a second click from starting another transition.
            DroneControlButton.Disable();

            GlobalVariables.EndlessDroneControl = true;
            PopOut(new EndlessGame());
        }

        private void HandleDeviceControlClick(object sender, EventArgs e)
        {
            DeviceControlButton.Disable();

            GlobalVariables.EndlessDroneControl = false;
            PopOut(new EndlessGame());
        }

        public void PopIn()
        {
            float howFarBy = 500;
            // The controls are first pushed 500 units off their places, drone ones left and device
            // ones right, so the move actions can bring them back.
            DroneControlButton.PositionX -= howFarBy;
            DroneControlLabel.PositionX -= howFarBy;
            DeviceControlButton.PositionX += howFarBy;
            DeviceControlLabel.PositionX += howFarBy;

            CCFadeIn fadeInAction = new CCFadeIn(TimeToTake);

            // The move by +500 brings the drone controls back from the left and the move by -500
            // brings the device controls back from the right, each with a fade-in.
            CCEaseIn moveLeftAction = new CCEaseIn(new CCMoveBy(TimeToTake, new CCPoint(howFarBy, 0)), TimeToTake);
            CCEaseIn moveRightAction = new CCEaseIn(new CCMoveBy(TimeToTake, new CCPoint(-howFarBy, 0)), TimeToTake);

            CCSpawn moveLeftActionSpawn = new CCSpawn(fadeInAction, moveLeftAction);
            CCSpawn moveRightActionSpawn = new CCSpawn(fadeInAction, moveRightAction);

            LeftAction = moveLeftActionSpawn;
            RightAction = moveRightActionSpawn;

            DroneControlButton.RunAction(moveLeftActionSpawn);
            DroneControlLabel.RunAction(moveLeftActionSpawn);
            DeviceControlButton.RunAction(moveRightActionSpawn);
            DeviceControlLabel.RunAction(moveRightActionSpawn);
            ChooseControlLabel.RunAction(fadeInAction);
        }

        public void PopOut()
        {
        }

        public void PopOut(CCLayer newLayer)
        {
            if (IsPoppingOut)
                return;
            IsPoppingOut = true;

            // Each reverse fades the control out and moves it 500 units back off screen over the
            // same TimeToTake.
            DroneControlButton.RunAction(LeftAction.Reverse());
            DroneControlLabel.RunAction(LeftAction.Reverse());
            DeviceControlButton.RunAction(RightAction.Reverse());
            DeviceControlLabel.RunAction(RightAction.Reverse());

            CCFadeOut fadeOutAction = new CCFadeOut(TimeToTake);

            // The fade-out lasts TimeToTake, the same as the control animations, so the swap
            // happens as they finish.
            CCSequence labelAction = new CCSequence(
                fadeOutAction,
                new CCCallFunc(() => { ReplaceLayer(newLayer); })
            );

            ChooseControlLabel.RunAction(labelAction);
        }

        private void ReplaceLayer(CCLayer newlayer)
        {
            // The layer is detached and disposed before the new layer is added to the scene held
            // in GlobalVariables.
            RemoveFromParent();
            Dispose();

            GlobalVariables.ControlCocosSharpScene.AddChild(newlayer);
        }

        private void ScheduleConnection(float delta)
        {
            // If is connected
            if (App.BluetoothLE.Connected && !IsPoppingOut)
            {
                // The drone option is enabled only when Bluetooth LE reports a connection and no
                // transition has started; otherwise it is disabled on each call.
                DroneControlButton.Enable();
            }
            else
            {
                DroneControlButton.Disable();
            }
        }
    }
}
