/*
 * Shows a radio button as a background texture on itself plus a front sprite tinted with the
 * current player's color, with a caption below. Selected swaps both textures between the active
 * and inactive images, but only on a real change. The front sprite and caption are built in
 * AddedToScene, so Selected and UpdatePlayerColor need the button added to a scene first.
 */
using CocosSharp;

namespace WelmeZo
{
    public class RadioButton:Button, IVariableColor
    {
        private CCSprite FrontSprite;
        private CCLabel TextLabel;
        string Text;

        private bool _selected;
        public bool Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                // Setting the current value again does nothing; each change loads two new
                // textures.
                if (value != _selected)
                {
                    if (value == true)
                    {
                        Texture = new CCTexture2D("images/APKA DATA/SETTINGS/RADIO BUTTON/radio_button_active_background.png");
                        FrontSprite.Texture = new CCTexture2D("images/APKA DATA/SETTINGS/RADIO BUTTON/radio_button_active_front.png");
                    }
                    else
                    {
                        Texture = new CCTexture2D("images/APKA DATA/SETTINGS/RADIO BUTTON/radio_button_inactive_background.png");
                        FrontSprite.Texture = new CCTexture2D("images/APKA DATA/SETTINGS/RADIO BUTTON/radio_button_inactive_front.png");
                    }
                    // Re-tints the front sprite after its texture swap.
                    UpdatePlayerColor();
                    _selected = value;
                }
            }
        }

        public RadioButton(string text):base("images/APKA DATA/SETTINGS/RADIO BUTTON/radio_button_inactive_background.png")
        {
            Text = text;
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            FrontSprite = new CCSprite("images/APKA DATA/SETTINGS/RADIO BUTTON/radio_button_inactive_front.png");
            FrontSprite.Position = ContentSize.Center;
            AddChild(FrontSprite);

            TextLabel= LabelCreator.CreateLabel(Text, "fonts/Montserrat-SemiBold.ttf", 15, CCTextAlignment.Center);
            // A y of -10 places the caption under the button's bottom edge, centered horizontally.
            TextLabel.Position = new CCPoint(ContentSize.Center.X, -10); 
            AddChild(TextLabel);

            UpdatePlayerColor();
        }

        public void UpdatePlayerColor()
        {
            FrontSprite.Color = GlobalVariables.CurrentPlayer.GetColor();
        }

        public override void Disable()
        {
            base.Disable();
            Color = new CCColor3B(100, 100, 100);
            // Greys every child, including the front sprite and the caption.
            foreach(var child in Children)
            {
                child.Color = Color;
            }
        }
        public override void Enable()
        {
            base.Enable();
            Color = new CCColor3B(255, 255, 255);
            foreach (var child in Children)
            {
                child.Color = Color;
            }
            // Runs after the white reset so the front sprite gets the player color back.
            UpdatePlayerColor();
        }

    }
}
