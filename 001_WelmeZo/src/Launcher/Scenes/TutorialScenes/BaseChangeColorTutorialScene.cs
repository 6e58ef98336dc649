/*
 * Tutorial scene showing two hands changing a base's colour. It turns on the parent
 * TutorialWindow's frame, shows an animated BaseCircle with its two buttons visible, and places a
 * hand on each side. A repeating sequence taps the left hand, which sets the base green, waits a
 * second, then taps the right hand, which sets it red, and waits again.
 */
using System;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    public class BaseChangeColorExplanation : TutorialScene
    {
        BaseCircle Base;
        CCSprite HandLeft;
        CCSprite HandRight;

        public BaseChangeColorExplanation()
        {
        }

        #region ON ADDED TO SCENE

        protected override void AddedToScene()
        {
            base.AddedToScene();

            // The frame is requested only when the scene is hosted by a TutorialWindow; any other
            // parent gets nothing.
            if (Parent is TutorialWindow)
                (Parent as TutorialWindow).ShowFrame = true;

            Label.Text = AppResources.BaseChangeColor.ToUpper();

            Base = new BaseCircle(CCColor3B.Red, "TUTORIALS/BASIC/base.png", 75);
            Base.Position = VisibleBoundsWorldspace.Center + new CCPoint(0, 50);
            AddChild(Base, 0);

            Base.StartAnimation();

            Base.TurnOnButton.Visible = true;
            Base.PowerUpButton.Visible = true;

            HandLeft = new CCSprite("TUTORIALS/MULTIPLAYER/RACE/hand left.png");
            HandLeft.Position = new CCPoint(Base.PositionX - 410, Base.PositionY - 140);
            AddChild(HandLeft, 0);

            HandRight = new CCSprite("TUTORIALS/MULTIPLAYER/RACE/hand right.png");
            HandRight.Position = new CCPoint(Base.PositionX + 410, Base.PositionY - 140);
            AddChild(HandRight, 0);

            StartAnimation();
        }

        #endregion

        private void StartAnimation()
        {
            var move1 = new CCMoveBy(0.5f, new CCPoint(15, 15));
            var move2 = new CCMoveBy(0.5f, new CCPoint(-15, -15));
            // Runs between the hand's two moves, so the colour changes at the peak of the tap, 0.5
            // s in.
            var setRedAction = new CCCallFunc(() => Base.ChangeColor(CCColor3B.Green));
            CCSequence leftSeq = new CCSequence(move1, setRedAction, move2);

            var move3 = new CCMoveBy(0.5f, new CCPoint(-30, 30));
            var move4 = new CCMoveBy(0.5f, new CCPoint(30, -30));
            var setBlueAction = new CCCallFunc(() => Base.ChangeColor(CCColor3B.Red));
            CCSequence rightSeq = new CCSequence(move3, setBlueAction, move4);

            var scale = new CCScaleTo(1, 1);
            // Each hand's sequence is started by a call instead of sitting inside mainSeq. This
            // lets the hand move during the one-second wait, and because leftSeq also lasts 1 s,
            // it ends as the wait ends.
            var startAnimationLeftAction = new CCCallFunc(() => HandLeft.RunAction(leftSeq));
            var startAnimationRightAction = new CCCallFunc(() => HandRight.RunAction(rightSeq));

            CCSequence mainSeq = new CCSequence(startAnimationLeftAction, scale, startAnimationRightAction, scale);
            RepeatForever(mainSeq);
        }
    }
}
