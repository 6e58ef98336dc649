/*
 * Tracks one achievement's progress value and its bronze, silver or gold level, and draws its
 * icon. The constructor sets silver to twice bronze and gold to twice silver, and callers may
 * override both afterwards. Both the Value setter and IncreaseValue go through SetValue, which
 * accepts only increases, raises Level when a threshold is passed and then shows the earned-badge
 * indicator. DrawIcon reads Level to choose the overlay, so it shows the level at the time of the
 * call. The label node is excluded from serialization and is rebuilt by each DrawIcon call.
 */
namespace WelmeZo
{
    using System;
    using CocosSharp;
    using WelmeZo.Localization.Resx;
    using Xamarin.Forms;

    [Serializable]
    public class Badge
    {
        private float value;
        private const string PATH_BEGIN = "BADGES/";

        [NonSerialized]
        private CCLabel Label;
        private string LabelText;

        /// <summary>
        /// 0 means no medal, 1 bronze, 2 silver, 3 gold; only SetValue raises it.
        /// </summary>
        private int Level;

        public string Type;

        public float Value { get => this.value; set => this.SetValue(value); }

        public float BronzeThreshold { get; set; }

        public float SilverThreshold { get; set; }

        public float GoldThreshold { get; set; }

        private int ID;

        public Badge(string Type, float value, float bronzeThreshold, string label, int id)
        {
            this.Type = Type;
            this.value = value;

            this.BronzeThreshold = bronzeThreshold;
            // A bronze threshold of 20 gives silver 40 and gold 80.
            this.SilverThreshold = bronzeThreshold * 2;
            this.GoldThreshold = this.SilverThreshold * 2;

            this.LabelText = label;
            this.ID = id;
        }

        public void DrawIcon(CCPoint position, CCNode parent)
        {
            CCSprite basicIcon = new CCSprite(PATH_BEGIN + this.Type + " DARK.png");
            basicIcon.Position = position;
            parent.AddChild(basicIcon);

            this.Label = LabelCreator.CreateLabel(this.LabelText, "fonts/Montserrat-SemiBold.ttf", 15, CCTextAlignment.Center);
            this.Label.AnchorPoint = new CCPoint(0.5f, 1);
            // Top-center anchor placed 0.7 icon heights below the icon's center, so the text hangs
            // below the icon.
            this.Label.Position = new CCPoint(basicIcon.ContentSize.Center.X, basicIcon.ContentSize.Center.Y - basicIcon.ContentSize.Height * 0.7f);
            basicIcon.AddChild(this.Label);

            // Level 0 adds no overlay and leaves only the dark icon.
            switch (this.Level)
            {
                case 1:
                    CCSprite bronzeIcon = new CCSprite(PATH_BEGIN + this.Type + " BRONZE.png");
                    bronzeIcon.Position = basicIcon.ContentSize.Center;
                    basicIcon.AddChild(bronzeIcon);
                    break;
                case 2:
                    CCSprite silverIcon = new CCSprite(PATH_BEGIN + this.Type + " SILVER.png");
                    silverIcon.Position = basicIcon.ContentSize.Center;
                    basicIcon.AddChild(silverIcon);
                    break;
                case 3:
                    CCSprite goldIcon = new CCSprite(PATH_BEGIN + this.Type + " GOLD.png");
                    goldIcon.Position = basicIcon.ContentSize.Center;
                    basicIcon.AddChild(goldIcon);
                    break;
            }
        }

        public void IncreaseValue(float value)
        {
            var newValue = this.Value + value;
            SetValue(newValue);
        }

        protected bool SetValue(float value)
        {
            // An equal or smaller value is rejected with false, and the level does not change.
            if (this.Value >= value)
            {
                return false;
            }

            var oldValue = this.Value;
            this.value = value;

            // Checks run from gold down and at most one branch fires, so a jump past gold sets
            // level 3 with a single indicator. Comparisons are strict: with bronze 20, a value of
            // 40 earns bronze, and 41 earns silver.
            if (value > this.GoldThreshold && this.Level < 3)
            {
                this.Level = 3;
                NewBadgeEvent(4);
            }
            else if (value > this.SilverThreshold && this.Level < 2)
            {
                this.Level = 2;
                NewBadgeEvent(3);
            }
            else if (value > this.BronzeThreshold && this.Level < 1)
            {
                this.Level = 1;
                NewBadgeEvent(2);
            }

            return true;
        }

        private void NewBadgeEvent(int color)
        {
            this.ShowAwards(ID);
        }

        private void ShowAwards(int badgeId)
        {
            // The indicator is shown only when the control scene has at least one child; the level
            // is raised either way.
            CCNode lastChild = GlobalVariables.ControlCocosSharpScene.Children != null && GlobalVariables.ControlCocosSharpScene.ChildrenCount > 0 ? GlobalVariables.ControlCocosSharpScene.Children[GlobalVariables.ControlCocosSharpScene.ChildrenCount - 1] : null;
            if (lastChild != null)
            {
                BadgeEarnedIndicator.GenerateBadgeIndicator(badgeId, 3.5f);
            }
        }
    }
}
