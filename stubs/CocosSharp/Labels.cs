// Stand-in for CocosSharp: text labels (CCLabel) and editable text fields (CCTextField); sizes are estimated, nothing is drawn.
using System;
using System.Linq;

namespace CocosSharp
{
    public class CCLabel : CCNode
    {
        string text;
        readonly CCSize dimensions;
        readonly float fontSize;

        public CCLabel(string str, string fntFile, float size) : this(str, fntFile, size, CCSize.Zero, CCTextAlignment.Left, CCVerticalTextAlignment.Top, CCLabelFormat.BitMapFont) { }
        public CCLabel(string str, string fntFile, float size, CCLabelFormat labelFormat) : this(str, fntFile, size, CCSize.Zero, CCTextAlignment.Left, CCVerticalTextAlignment.Top, labelFormat) { }
        public CCLabel(string str, string fntFile, float size, CCSize dimensions, CCTextAlignment hAlignment, CCVerticalTextAlignment vAlignment, CCLabelFormat labelFormat)
        {
            AnchorPoint = CCPoint.AnchorMiddle;
            FontName = fntFile; fontSize = size; this.dimensions = dimensions;
            HorizontalAlignment = hAlignment; VerticalAlignment = vAlignment; 
            text = str ?? ""; Measure();
        }

        public virtual string Text { get => text; set { text = value ?? ""; Measure(); } }
        public string FontName { get; }
        public float FontSize => fontSize;
        public CCTextAlignment HorizontalAlignment { get; set; }
        public CCVerticalTextAlignment VerticalAlignment { get; }

        // Width about 0.6 x font size per character of the longest line, height about 1.2 x font size per line; given dimensions win.
        void Measure()
        {
            var lines = (text ?? "").Split('\n');
            float w = 0.6f * fontSize * lines.Max(l => l.Length), h = 1.2f * fontSize * lines.Length;
            ContentSize = new CCSize(dimensions.Width > 0 ? dimensions.Width : w, dimensions.Height > 0 ? dimensions.Height : h);
        }
    }

    public class CCTextField : CCLabel
    {
        string editText = "", placeHolder = "";

        public CCTextField(string text, string fontName, float fontSize) : this(text, fontName, fontSize, CCLabelFormat.BitMapFont) { }
        public CCTextField(string text, string fontName, float fontSize, CCLabelFormat labelFormat)
            : this(text, fontName, fontSize, CCSize.Zero, CCTextAlignment.Left, CCVerticalTextAlignment.Top, labelFormat) { }
        public CCTextField(string text, string fontName, float fontSize, CCSize dimensions, CCTextAlignment hAlignment)
            : this(text, fontName, fontSize, dimensions, hAlignment, CCVerticalTextAlignment.Top, CCLabelFormat.BitMapFont) { }
        public CCTextField(string text, string fontName, float fontSize, CCSize dimensions, CCTextAlignment hAlignment, CCLabelFormat labelFormat)
            : this(text, fontName, fontSize, dimensions, hAlignment, CCVerticalTextAlignment.Top, labelFormat) { }
        public CCTextField(string text, string fontName, float fontSize, CCSize dimensions, CCTextAlignment hAlignment, CCVerticalTextAlignment vAlignment)
            : this(text, fontName, fontSize, dimensions, hAlignment, vAlignment, CCLabelFormat.BitMapFont) { }
        public CCTextField(string text, string fontName, float fontSize, CCSize dimensions, CCTextAlignment hAlignment, CCVerticalTextAlignment vAlignment, CCLabelFormat labelFormat)
            : base(text, fontName, fontSize, dimensions, hAlignment, vAlignment, labelFormat) { editText = text ?? ""; }

        void Show() => base.Text = editText.Length == 0 ? placeHolder : editText;

        // An empty field shows (and reads back as) its placeholder text.
        public override string Text
        {
            get => base.Text;
            set { editText = value ?? ""; Show(); }
        }
        public string PlaceHolderText { get => placeHolder; set { placeHolder = value ?? ""; Show(); } }
        public CCColor4B PlaceHolderTextColor { get; set; }
        /// <summary>
        /// Stored only; nothing here starts editing on touch, as CocosSharp's AutoEdit does.
        /// </summary>
        public bool AutoEdit { get; set; }
        bool editing;

        /// <summary>
        /// Only marks the field as editing; CocosSharp also brings up text input such as the soft
        /// keyboard.
        /// </summary>
        public void Edit() { editing = true; }

        public void EndEdit()
        {
            if (!editing) return;
            editing = false;
            string newText = editText; bool canceled = false;
            // No input is taken, so the text passed on is the one held when editing began.
            DoEndEditing(ref newText, ref canceled);
        }

        protected virtual void DoEndEditing(ref string text, ref bool canceled)
        {
            if (!canceled) Text = text;
        }
    }
}
