/*
 * Empty layer whose interface methods do nothing; CheckMotorsLayer skips nodes of this type when
 * pausing the control scene, so they keep running.
 */
using CocosSharp;
namespace WelmeZo
{
    public class TopIndicatorLayer : CCLayer, IGameLayerInterface
    {
        public TopIndicatorLayer()
        {
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();
        }

        public void PopIn()
        {
        }

        public void PopOut()
        {
        }

        public void Reset()
        {
        }
    }
}
