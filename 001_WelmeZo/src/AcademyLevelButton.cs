using System;
using CocosSharp;

namespace WelmeZo
{
    /// <summary>
    /// A level of the level lists (Drone Academy, Base Conquer, AR battle): the LevelButton look with the
    /// level's stars (0-3, the level's LevelScore) under its name.
    /// The layers disable the locked levels after adding them and enable them again on "unlock all",
    /// so the stars are built with the button and only dimmed or lit afterwards.
    /// </summary>
    public class AcademyLevelButton : LevelButton
    {
        /// <summary>
        /// Clamped to this range, the stars only cover the first three slots.
        /// </summary>
        const int MaxStars = 3;
        const float StarDistance = 36f;
        const float StarScale = 0.3f;

        private CCSprite[] InactiveStars = new CCSprite[MaxStars];
        private CCSprite[] ActiveStars = new CCSprite[MaxStars];

        private int levelScore;
        public int LevelScore
        {
            get { return levelScore; }
            set
            {
                // Out-of-range scores are clamped, so 5 shows three stars and -1 none; the setter
                // redraws at once.
                levelScore = Math.Max(0, Math.Min(MaxStars, value));
                RefreshStars();
            }
        }

        private bool showStars = true;
        public bool ShowStars
        {
            get { return showStars; }
            set
            {
                showStars = value;
                RefreshStars();
            }
        }

        /// <summary>
        /// The stars are created here, before RefreshStars runs, so LevelScore and ShowStars can be
        /// set before the button is added to a scene.
        /// </summary>
        public AcademyLevelButton(string image, string label) : base(new CCSprite(image), label)
        {
            for (int i = 0; i < MaxStars; i++)
            {
                InactiveStars[i] = new CCSprite("images/HDGraphic/star-inactive.png");
                InactiveStars[i].Scale = StarScale;
                ActiveStars[i] = new CCSprite("images/HDGraphic/star-active.png");
                ActiveStars[i].Scale = StarScale;
            }
            RefreshStars();
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            // Under the level name
            float starsY = ContentSize.Center.Y - ContentSize.Height * 0.95f;
            for (int i = 0; i < MaxStars; i++)
            {
                // (i - 1) spaces the three stars at -36, 0 and +36 around the centre; the Y above
                // is 0.45 of the height below the button's bottom edge.
                CCPoint position = new CCPoint(ContentSize.Center.X + (i - 1) * StarDistance, starsY);
                InactiveStars[i].Position = position;
                AddChild(InactiveStars[i], 25);
                ActiveStars[i].Position = position;
                // Each active star sits one z step above its inactive twin so it covers it.
                AddChild(ActiveStars[i], 26);
            }
        }

        private void RefreshStars()
        {
            for (int i = 0; i < MaxStars; i++)
            {
                // Inactive stars form the empty background; only the first LevelScore active stars
                // show over them.
                InactiveStars[i].Visible = ShowStars;
                ActiveStars[i].Visible = ShowStars && i < LevelScore;
            }
        }

        private void SetStarsOpacity(byte opacity)
        {
            for (int i = 0; i < MaxStars; i++)
            {
                InactiveStars[i].Opacity = opacity;
                ActiveStars[i].Opacity = opacity;
            }
        }

        public override void Disable()
        {
            base.Disable();

            // With ForibidenAction set, the stars keep their opacity.
            if (!ForibidenAction)
            {
                SetStarsOpacity(100);
            }
        }

        public override void Enable()
        {
            base.Enable();

            if (!ForibidenAction)
            {
                SetStarsOpacity(255);
            }
        }
    }
}
