/*
 * Implements a two-state toggle in which a knob sprite sits CenterDistance units right of centre
 * when on and left when off, with the black knob texture, the player-coloured outline texture and
 * the on/off text texture all swapped to match. The initial state from the constructor is drawn
 * only in AddedToScene, which also hooks the button's own click to flip On. Setting On before the
 * button is in a scene touches sprites that do not exist yet. Enable and Disable recolour all
 * children, and Enable then restores the player colour on the outline.
 */
using System;
using CocosSharp;

namespace WelmeZo
{
    public class SwitchButton : Button, IVariableColor
    {
        protected CCSprite StatusSprite;
        protected CCSprite TextSprite;
        protected PlayerColorSprite StatusOutline;

        protected CCTexture2D OnTexture;
        protected CCTexture2D OffTexutre;

        protected bool on;
        /// <summary>
        /// Each set runs a 0.2 s CCMoveTo to the matching side and swaps the textures at once, even
        /// when the value is unchanged.
        /// </summary>
        public virtual bool On
        {
            get { return on; }
            set
            {
                on = value;
                if (value)
                {
                    CCMoveTo action = new CCMoveTo(0.2f,
                        new CCPoint(ContentSize.Width / 2 + CenterDistance, ContentSize.Height / 2));
                    StatusSprite.Texture = new CCTexture2D("images/APKA DATA/SETTINGS/Switch Button/switch_button_black_on.png");
                    StatusSprite.AddAction(action, false);
                    StatusOutline.Texture = new CCTexture2D("images/APKA DATA/SETTINGS/Switch Button/switch_button_on.png");
                    TextSprite.Texture = OnTexture;
                }
                else
                {
                    CCMoveTo action = new CCMoveTo(0.2f,
                        new CCPoint(ContentSize.Width / 2 - CenterDistance, ContentSize.Height / 2));
                    StatusSprite.Texture = new CCTexture2D("images/APKA DATA/SETTINGS/Switch Button/switch_button_black_off");
                    StatusSprite.AddAction(action, false);
                    StatusOutline.Texture = new CCTexture2D("images/APKA DATA/SETTINGS/Switch Button/switch_button_off.png");
                    TextSprite.Texture = OffTexutre;
                }
            }
        }

        /// <summary>
        /// Horizontal offset of the knob from the background centre, read both when the knob is
        /// built and when it is animated.
        /// </summary>
        protected float CenterDistance = 32;

        public SwitchButton(bool isOn) : base("images/APKA DATA/SETTINGS/Switch Button/switch_button_background.png")
        {

            on = isOn;
            EnableColorChange = false;
            // The On setter swaps TextSprite to these preloaded textures.
            OnTexture = new CCTexture2D("images/APKA DATA/SETTINGS/Switch Button/switch_button_text_on");
            OffTexutre = new CCTexture2D("images/APKA DATA/SETTINGS/Switch Button/switch_button_text_off");
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            if (On)
            {
                StatusSprite = new CCSprite("images/APKA DATA/SETTINGS/Switch Button/switch_button_black_on.png");
                StatusSprite.Position = new CCPoint(ContentSize.Width / 2 + CenterDistance, ContentSize.Height / 2);
                StatusOutline = new PlayerColorSprite("images/APKA DATA/SETTINGS/Switch Button/switch_button_on.png");
                StatusOutline.Position = ContentSize.Center;
                TextSprite = new CCSprite("images/APKA DATA/SETTINGS/Switch Button/switch_button_text_on");
                TextSprite.Position = StatusSprite.ContentSize.Center;
                StatusSprite.AddChild(TextSprite);
            }
            else
            {
                StatusSprite = new CCSprite("images/APKA DATA/SETTINGS/Switch Button/switch_button_black_off");
                StatusSprite.Position = new CCPoint(ContentSize.Width / 2 - CenterDistance, ContentSize.Height / 2);
                StatusOutline = new PlayerColorSprite("images/APKA DATA/SETTINGS/Switch Button/switch_button_off.png");
                StatusOutline.Position = ContentSize.Center;
                TextSprite = new CCSprite("images/APKA DATA/SETTINGS/Switch Button/switch_button_text_off");
                TextSprite.Position = StatusSprite.ContentSize.Center;
                StatusSprite.AddChild(TextSprite);
            }

            StatusSprite.Scale = 1.2f;
            StatusOutline.Scale = 1.2f;
            
            // The outline is added before the knob, so the knob draws on top of it.
            AddChild(StatusOutline);
            AddChild(StatusSprite);
            
            // Hooked here rather than in the constructor; each completed click inverts On.
            Click_ended += HandleChangeStatusClick;
        }

        private void HandleChangeStatusClick(object sender, EventArgs args)
        {
            On = !On;
        }

        public void UpdatePlayerColor()
        {
            StatusOutline.UpdatePlayerColor();
        }

        public override void Enable()
        {
            base.Enable();
            // Resets every child to white first, then UpdatePlayerColor recolours the outline.
            foreach(CCNode node in Children)
            {
                node.Color = CCColor3B.White;
            }
            UpdatePlayerColor();
        }

        public override void Disable()
        {
            base.Disable();
            if (Children != null)
            {
                foreach (CCNode node in Children)
                {
                    // Greys every child, outline included, until Enable resets them.
                    node.Color = new CCColor3B(100, 100, 100);
                }
            }
        }
    }
}
