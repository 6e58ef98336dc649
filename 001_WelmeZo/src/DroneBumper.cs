/*
 * Sprite loaded from an image file that carries an IsOn flag, true by default; AddedToScene only
 * calls the base.
 */
using CocosSharp;

namespace WelmeZo
{
    public class DroneBumper : CCSprite
    {
        //podstawowe zmienne
        public bool IsOn { get; set; } = true;

        //konstruktor
        public DroneBumper(string file) : base(file)
        {

        }

        protected override void AddedToScene()
        {
            base.AddedToScene();
        }
    }
}
