/*
 * Provides a screen that writes a numeric serial number and Bluetooth name to the connected drone.
 * While open it pauses the control screen and its dbLayer. The Set button halts regular BLE
 * sending, waits 1 s, writes both values from the number field, and 2 s later disconnects the
 * drone and resumes sending. KeyboardNumberInputField holds the value as a ushort that can be
 * typed in or stepped with plus and minus buttons.
 */
using CocosSharp;
using System;

namespace WelmeZo
{
    public class SetBluetoothLayer : CCLayer
    {
        FancyButton BackspaceButton, ConnectButton;
        FancyButton SetBluetoothButton;

        KeyboardNumberInputField InputField;

        public SetBluetoothLayer()
        {
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            AddAssets();
            AddButtons();

            // Both layers are paused here and resumed in Remove, so closing must go through
            // Remove.
            GlobalVariables.ControlScreenLayer.Pause();
            GlobalVariables.ControlScreenLayer.PauseListeners(true);

            GlobalVariables.ControlScreenLayer.dbLayer.Pause();
            GlobalVariables.ControlScreenLayer.dbLayer.PauseListeners(true);
        }
        void AddAssets()
        {
            MovingBackground gameBackground = new MovingBackground();
            gameBackground.Position = VisibleBoundsWorldspace.Center;
            AddChild(gameBackground);

            InputField = new KeyboardNumberInputField("Input number", "fonts/Montserrat-SemiBold.ttf", 20f);
            // Position must be set before AddChild, because the field places its plus and minus
            // buttons relative to it in AddedToScene.
            InputField.Position = VisibleBoundsWorldspace.Center + new CCPoint(0, 200);
            AddChild(InputField);

            EditTextField nameField = new EditTextField("placeholder", "fonts/Montserrat-SemiBold.ttf", 20f);
            nameField.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MaxY - 75f);
            AddChild(nameField);
        }
        void AddButtons()
        {
            BackspaceButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/exit", 1f);
            BackspaceButton.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 45, VisibleBoundsWorldspace.MaxY - 55);
            BackspaceButton.Click_ended += (sender, e) => { Remove(); };
            AddChild(BackspaceButton);

            ConnectButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/connectdrone", 0.6f);
            ConnectButton.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 45, VisibleBoundsWorldspace.MaxY - 55);
            ConnectButton.Click_ended += (sender, e) => { AddChild(new DroneConnectTable(), Int32.MaxValue); };
            // This is added at z-order 1000 so it draws above the field and background. The
            // connection table it opens is added at Int32.MaxValue to sit above everything.
            AddChild(ConnectButton, 1000);

            SetBluetoothButton = FancyButton.FancyButtonFactory(FancyButtonType.Wide, FancyButtonVisual.Text, "SET BL NAME");
            SetBluetoothButton.Position = VisibleBoundsWorldspace.Center;
            SetBluetoothButton.Click_ended += (sender, e) =>
            {
                // Regular sending is halted first, and the write is delayed 1 s so it does not
                // overlap that traffic.
                App.BLEMessage.StopSending = true;
                ScheduleOnce(SendSerialNumber, 1f);
            };
            AddChild(SetBluetoothButton);
        }

        void Remove()
        {
            GlobalVariables.ControlScreenLayer.Resume();
            GlobalVariables.ControlScreenLayer.ResumeListeners(true);

            GlobalVariables.ControlScreenLayer.dbLayer.Resume();
            GlobalVariables.ControlScreenLayer.dbLayer.ResumeListeners(true);
            // StopSending is cleared here as well, so leaving during the write delay does not
            // leave sending halted.
            App.BLEMessage.StopSending = false;
            RemoveFromParent(true);
            Dispose();
        }

        private void SendSerialNumber(float delta)
        {
            // Both writes use the same Number, so the serial number and Bluetooth name always
            // match.
            App.BLEMessage.SetSerialNumber(InputField.Number);
            App.BLEMessage.SetBluetoothName(InputField.Number);
            // The drone is disconnected 2 s after the writes, and only then is sending resumed.
            ScheduleOnce((d) => { App.BluetoothLE.DisconnectDevice(); App.BLEMessage.StopSending = false; }, 2f);
        }
    }

    /// <summary>
    /// A text field backed by a ushort Number. Typed text is zero-padded to six digits and parsed,
    /// and the plus and minus buttons step the value.
    /// </summary>
    public class KeyboardNumberInputField : CCTextField
    {
        CCEventListenerTouchAllAtOnce TouchListener;
        private bool Editing = false;

        FancyButton PlusButton, MinusButton;
        /// <summary>
        /// Number is the source of truth. When a parse fails, Text is rebuilt from it.
        /// </summary>
        public ushort Number { get; set; } = 0;

        public KeyboardNumberInputField(string text, string fontName, float fontSize) : base(text, fontName, fontSize, CCLabelFormat.SystemFont)
        {
            AutoEdit = true;
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            PlusButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/HDGraphic/PickNumberLabel/plusko.png", 1);
            PlusButton.Position = this.Position + new CCPoint(200, 0);
            PlusButton.Scale = 0.5f;
            PlusButton.Click_ended += PlusClicked;
            // The buttons go on the parent, not on the field, so they sit beside it at ±200 on the
            // x-axis.
            Parent.AddChild(PlusButton, 1000);

            MinusButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/HDGraphic/PickNumberLabel/minusko.png", 1);
            MinusButton.Position = this.Position + new CCPoint(-200, 0);
            MinusButton.Scale = 0.5f;
            MinusButton.Click_ended += MinusClicked;
            Parent.AddChild(MinusButton, 1000);

            TouchListener = new CCEventListenerTouchAllAtOnce();
            TouchListener.OnTouchesEnded += TouchEnded;
            AddEventListener(TouchListener);
        }

        private void TouchEnded(System.Collections.Generic.List<CCTouch> touches, CCEvent e)
        {
            // Only the first touch is checked.
            CCTouch touch = touches[0];

            if (BoundingBoxTransformedToWorld.ContainsPoint(touch.Location))
            {
                if (!Editing)
                {
                    Edit();
                    // The first tap inside clears the field. Later taps while editing leave the
                    // text alone.
                    Text = "";
                    Editing = true;
                }
            }
            else
            {
                EndEdit();
                Editing = false;

                // Padding runs before parsing. For example, typing "42" becomes "000042" and
                // parses to 42, and empty text becomes "000000", which gives 0.
                Text = Text.PadLeft(6, '0');

                ushort value;

                bool success = ushort.TryParse(Text, out value);
                if (success)
                {
                    Number = value;
                }
                else Text = Number.ToString().PadLeft(6, '0');

                Console.WriteLine(Text + "  " + Number);
            }
        }

        private void PlusClicked(object sender, EventArgs e)
        {
            // The upper check stops ushort from wrapping past 65535.
            if (Number < 65535)
            {
                ++Number;
                Text = Number.ToString().PadLeft(6, '0');
            }
        }

        private void MinusClicked(object sender, EventArgs e)
        {
            // The minus button stops at 1, so it never steps the value down to 0; only typing can
            // set 0.
            if (Number > 1)
            {
                --Number;
                Text = Number.ToString().PadLeft(6, '0');
            }
        }
    }
}
