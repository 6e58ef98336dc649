/*
 * A switch button that shows one of two given texts instead of a fixed image. The text sprite gets
 * a new texture of the same pixel size for both states, and two labels on top are shown or hidden
 * to match On.
 */
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo {
	public class SwitchButtonVariableText: SwitchButton {
		string OnText, OffText;
		private CCLabel OnLabel, OffLabel;
		public SwitchButtonVariableText(bool isOn, string onText, string offText) : base(isOn) {
            OnText = onText;
			OffText = offText;
        }

        protected override void AddedToScene() {
            base.AddedToScene();
			TextSprite.Texture = new CCTexture2D((int)TextSprite.Texture.ContentSizeInPixels.Width, 
				                                 (int)TextSprite.Texture.ContentSizeInPixels.Height);
			// Both states point at the same texture, so switching changes nothing but label
			// visibility.
			OnTexture = TextSprite.Texture;
            OffTexutre = TextSprite.Texture;
			OnLabel = LabelCreator.CreateLabel(OnText,
			                                   "fonts/Montserrat-SemiBold.ttf",
			                                   15, 
			                                   CCTextAlignment.Center);
			OffLabel = LabelCreator.CreateLabel(OffText,
                                                "fonts/Montserrat-SemiBold.ttf",
                                                15,
                                                CCTextAlignment.Center);
			OnLabel.Position = (TextSprite.ContentSize.Center);
			OffLabel.Position = (TextSprite.ContentSize.Center);
            TextSprite.AddChild(OnLabel, 5);
            TextSprite.AddChild(OffLabel, 5);
			OnLabel.Visible = On;
			OffLabel.Visible = !On;
        }

        /// <summary>
        /// OnLabel and OffLabel are created in AddedToScene, so the setter needs the button to have
        /// been added to a scene first.
        /// </summary>
        public override bool On {
            get => on;
            set {
                base.On = value;
                OnLabel.Visible = value;
                OffLabel.Visible = !value;
            }
        }
    }
}
