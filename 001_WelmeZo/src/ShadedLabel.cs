/*
 * Draws text with a one-pixel black outline: a white label sits over four black copies at z -10,
 * each shifted one pixel along a diagonal. All five labels are built in the constructor but
 * positioned in AddedToScene around the node's ContentSize center. The Text setter keeps all five
 * showing the same string.
 */
using CocosSharp;

namespace WelmeZo
{
    public class ShadedLabel:CCNode
    {
        private CCLabel PrimaryLabel;

        private CCLabel ShadowLabel1;

        private CCLabel ShadowLabel2;

        private CCLabel ShadowLabel3;

        private CCLabel ShadowLabel4;

        public ShadedLabel(string str, string fontFile, float size, CCTextAlignment alignment = CCTextAlignment.Center)
        {
            PrimaryLabel = LabelCreator.CreateLabel(str, fontFile, size, alignment);
            PrimaryLabel.Color = CCColor3B.White;
            AddChild(PrimaryLabel);

            ShadowLabel1 = LabelCreator.CreateLabel(str, fontFile, size, alignment);
            ShadowLabel1.Color = CCColor3B.Black;
            AddChild(ShadowLabel1,-10);

            ShadowLabel2 = LabelCreator.CreateLabel(str, fontFile, size, alignment);
            ShadowLabel2.Color = CCColor3B.Black;
            AddChild(ShadowLabel2, -10);

            ShadowLabel3 = LabelCreator.CreateLabel(str, fontFile, size, alignment);
            ShadowLabel3.Color = CCColor3B.Black;
            AddChild(ShadowLabel3, -10);


            ShadowLabel4 = LabelCreator.CreateLabel(str, fontFile, size, alignment);
            ShadowLabel4.Color = CCColor3B.Black;
            AddChild(ShadowLabel4, -10);
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();
            PrimaryLabel.Position = ContentSize.Center;
            // The offsets (−1,−1), (−1,1), (1,−1) and (1,1) surround the white text on all four
            // diagonals.
            ShadowLabel1.Position = ContentSize.Center + new CCPoint(-1, -1);
            ShadowLabel2.Position = ContentSize.Center + new CCPoint(-1, 1);
            ShadowLabel3.Position = ContentSize.Center + new CCPoint(1, -1);
            ShadowLabel4.Position = ContentSize.Center + new CCPoint(1, 1);
        }

        public virtual string Text
        {
            get
            {
                if (PrimaryLabel != null)
                {
                    return PrimaryLabel.Text;
                }
                return null;
            }
            set
            {
                // All five must change together, or the black copies would still show the old text
                // around the new one.
                PrimaryLabel.Text = value;
                ShadowLabel1.Text = value;
                ShadowLabel2.Text = value;
                ShadowLabel3.Text = value;
                ShadowLabel4.Text = value;
            }
        }

        /// <summary>
        /// The primary label's own size, which the shadows match apart from their one-pixel shifts.
        /// </summary>
        public CCSize RealSize
        {
            get
            {
                return PrimaryLabel.ContentSize;
            }
        }

    }
}
