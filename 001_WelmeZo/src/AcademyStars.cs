/*
 * Shows a rating as up to three star sprites in a row, 100 px apart and centered on a given point.
 * An instance keeps three reusable active stars for one target layer and lays them over three
 * inactive outlines. The static helper draws small active stars without keeping them.
 */
using System.Collections.Generic;
using CocosSharp;

namespace WelmeZo
{
    public class AcademyStars
    {
        /// <summary>
        /// Three active sprites, created once and reused by DrawStars and RemoveStars.
        /// </summary>
        List<CCSprite> Stars;
        static float SpaceBetween = 100f;

        CCLayer TargetLayer;

        float scale;

        public AcademyStars(CCLayer layer)
        {
            TargetLayer = layer;

            scale = 0.8f;

            Stars = new List<CCSprite>();

            for (int i = 0; i < 3; i++)
            {
                CCSprite Star = new CCSprite("images/HDGraphic/star-active.png");
                Star.Scale = scale;
                Stars.Add(Star);
            }
        }

        /// <summary>
        /// Stars sit at X−100, X and X+100. score must be 0 to 3, since only three active sprites
        /// exist; for example, score 2 lights the left two. Active stars are added after the
        /// inactive ones, so they draw on top.
        /// </summary>
        public void DrawStars(int score, CCPoint position)
        {
            float firstX = position.X;
            firstX -= SpaceBetween;

            for (int i = 0; i < 3; i++)
            {
                CCSprite InactiveStar = new CCSprite("images/HDGraphic/star-inactive.png");

                InactiveStar.Scale = scale;
                InactiveStar.Position = new CCPoint(firstX + i * SpaceBetween, position.Y);
                TargetLayer.AddChild(InactiveStar);
            }

            for (int i = 1; i <= score; i++)
            {

                Stars[i - 1].Position = new CCPoint(firstX + (i - 1) * SpaceBetween, position.Y);
                TargetLayer.AddChild(Stars[i - 1]);
            }
        }

        /// <summary>
        /// Removes only the active stars; the inactive sprites added by DrawStars stay on the
        /// layer.
        /// </summary>
        public void RemoveStars()
        {
            foreach (CCSprite star in Stars)
            {
                TargetLayer.RemoveChild(star, true);
            }
        }

        /// <summary>
        /// Creates new active stars at scale 0.1, with no inactive outlines; score is not capped
        /// here.
        /// </summary>
        static public void DrawAcademyStars(CCLayer layer, int score, CCPoint position)
        {
            float firstX = position.X;
            firstX -= SpaceBetween;

            for (int i = 0; i < score; i++)
            {
                CCSprite Star = new CCSprite("images/HDGraphic/star-active.png");

                Star.Scale = 0.1f;
                Star.Position = new CCPoint(firstX + i * SpaceBetween, position.Y);
                layer.AddChild(Star);
            }
        }
    }
}
