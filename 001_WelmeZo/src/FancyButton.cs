/*
 * Builds textured buttons of two shapes, round and wide, carrying a centred icon or text label and
 * an outline tinted with the player's control colour. The static factory picks texture paths by
 * shape and creates the visual child. The body sprite and outline are made only in AddedToScene,
 * so visual-state changes before then are ignored. Pressed and rest states swap both textures, and
 * enabling or disabling dims or restores every sprite child.
 */
using System;
using CocosSharp;

namespace WelmeZo
{
	public class FancyButton : Button, IVariableColor
	{
		/// <summary>
		/// Texture pairs that the rest and pressed handlers swap onto Sprite and Outline.
		/// </summary>
		CCTexture2D RestingTexture;
		CCTexture2D PressedTexture;

		CCTexture2D RestingOutline;
		CCTexture2D PressedOutline;

		protected CCLabel VisualLabel;
		protected CCSprite VisualIcon;
		/// <summary>
		/// Kept so a replacement icon gets the same scale as the first one.
		/// </summary>
		float VisualScale;

		protected CCSprite Outline;
        protected CCSprite Sprite;

		public static FancyButton FancyButtonFactory(FancyButtonType type, FancyButtonVisual visual, string visualValue, float visualScale = 1.0f)
		{
			string TextureString = "button_base";
			string RestingTextureString = "button";
			string PressedTextureString = "button_pressed";
			string RestingOutlineString = "button_outline";
			string PressedOutlineString = "button_outline_pressed";

			// E.g. Circle turns "button" into "images/APKA DATA/BUTTONS/roundbutton"; any type
			// other than Circle or Wide throws ArgumentException.
			if(type == FancyButtonType.Circle)
			{
				TextureString = "images/APKA DATA/BUTTONS/round" + TextureString;
				RestingTextureString = "images/APKA DATA/BUTTONS/round" + RestingTextureString;
				PressedTextureString = "images/APKA DATA/BUTTONS/round" + PressedTextureString;
				RestingOutlineString = "images/APKA DATA/BUTTONS/round" + RestingOutlineString;
				PressedOutlineString = "images/APKA DATA/BUTTONS/round" + PressedOutlineString;
			}
			else if(type == FancyButtonType.Wide)
			{
				TextureString = "images/APKA DATA/BUTTONS/wide" + TextureString;
				RestingTextureString = "images/APKA DATA/BUTTONS/wide" + RestingTextureString;
				PressedTextureString = "images/APKA DATA/BUTTONS/wide" + PressedTextureString;
				RestingOutlineString = "images/APKA DATA/BUTTONS/wide" + RestingOutlineString;
				PressedOutlineString = "images/APKA DATA/BUTTONS/wide" + PressedOutlineString;
			}
			else
			{
				throw new ArgumentException();
			}

			FancyButton fb = new FancyButton(TextureString);
			CCTexture2D texture = new CCTexture2D(TextureString);
			// Content size comes from the base texture in pixels, and the visuals are centred on
			// it.
			fb.ContentSize = texture.ContentSizeInPixels;
			fb.VisualScale = visualScale;
			fb.Texture = texture;

			fb.RestingTexture = new CCTexture2D(RestingTextureString);
			fb.PressedTexture = new CCTexture2D(PressedTextureString);
			fb.RestingOutline = new CCTexture2D(RestingOutlineString);
			fb.PressedOutline = new CCTexture2D(PressedOutlineString);

			// A visual other than Icon or Text leaves the button with neither icon nor label.
			if (visual == FancyButtonVisual.Icon)
			{
				fb.VisualIcon = new CCSprite(visualValue);
				// Icons sit 2 points above centre at 0.8 of visualScale, e.g. 1.0 gives 0.8; z
				// 9999 keeps them above the body and outline.
				fb.VisualIcon.Position = fb.ContentSize.Center + new CCPoint(0, 2.0f);
				fb.VisualIcon.Scale = visualScale * 0.8f;
				fb.AddChild(fb.VisualIcon, 9999);
			}
			else if(visual == FancyButtonVisual.Text)
			{
				fb.VisualLabel = LabelCreator.CreateLabel(visualValue, "fonts/Montserrat-SemiBold.ttf", 17);
				fb.VisualLabel.Position = fb.ContentSize.Center;
				fb.VisualLabel.Scale = visualScale;
				fb.AddChild(fb.VisualLabel, 9999);
			}

			return fb;
		}

		public void ReplaceIcon(CCSprite newSprite)
		{
			// Only buttons built with an icon can swap it; text buttons throw.
			if (VisualIcon == null)
			{
				throw new ArgumentException("!!");
			}

			RemoveChild(VisualIcon, true);
			VisualIcon = newSprite;
			VisualIcon.Position = ContentSize.Center + new CCPoint(0, 2.0f);
			VisualIcon.Scale = VisualScale * 0.8f;
			AddChild(VisualIcon, 9999);
		}

		public void SetVisualColor(CCColor3B color)
		{
			// When both exist the icon takes the colour; with neither, nothing changes.
			if (VisualIcon != null)
			{
				VisualIcon.Color = color;
			}
			else if (VisualLabel != null)
			{
				VisualLabel.Color = color;
			}
		}

		protected FancyButton(string file) : base(file)
		{
		}

		public void AddIconAction(CCAction act)
		{
			// Needs an icon, which only the Icon visual creates.
			VisualIcon.AddAction(act, false);
		}

		protected override void AddedToScene()
		{
			base.AddedToScene();

			// Body and outline are built here, not in the factory; their z-orders sit one and five
			// above this button's own.
			Sprite = new CCSprite(RestingTexture, null, false);
			Sprite.Position = ContentSize.Center;

			Outline = new CCSprite(RestingOutline, null, false);
			Outline.Position = ContentSize.Center;

            Outline.Color = GlobalVariables.CurrentPlayer.GetControlColor();


			AddChild(Sprite, ZOrder + 1);
			AddChild(Outline, ZOrder + 5);
		}

		protected override void ChangeVisualRest()
		{
			// Before AddedToScene there is nothing to retexture, so the call is ignored.
			if(Sprite == null || Outline == null)
			{
				return;
			}

			Sprite.Texture = RestingTexture;
			Outline.Texture = RestingOutline;
		}

		protected override void ChangeVisualPressed()
		{
			if (Sprite == null || Outline == null)
			{
				return;
			}

			Sprite.Texture = PressedTexture;
			Outline.Texture = PressedOutline;
		}

        /// <summary>
        /// Outline exists only after AddedToScene, so call this and UpdatePlayerColor once the
        /// button is in a scene; with no current player the colour is kept.
        /// </summary>
        public void ForceOutlineColorChange()
        {
            if (GlobalVariables.CurrentPlayer != null)
            {
                Outline.Color = GlobalVariables.CurrentPlayer.GetControlColor();
            }
        }

        public void UpdatePlayerColor()
        {
            if (GlobalVariables.CurrentPlayer != null)
            {
                Outline.Color = GlobalVariables.CurrentPlayer.GetControlColor();
            }
        }

        public override void Enable()
        {
            base.Enable();
            EnableColorEffect();
        }

        public override void Disable()
        {
            base.Disable();
            DisableColorEffect();
        }

        public void DisableColorEffect()
        {
            // Children stays null until a child is added, so there is nothing to dim or restore
            // then.
            if(Children == null)
            {
                return;
            }

            // Only CCSprite children dim, to opacity 100 of 255; EnableColorEffect restores 255.
            foreach (CCNode child in Children)
            {
                if (child is CCSprite)
                {
                    ((CCSprite) child).Opacity = 100;
                }
            }
        }

        public void EnableColorEffect()
        {
            if (Children == null)
            {
                return;
            }

            foreach (CCNode child in Children)
            {
                if (child is CCSprite)
                {
                    ((CCSprite) child).Opacity = 255;
                }
            }
        }

    }
}
