/*
 * Draws a circular yaw dial whose handle circles the centre as the user drags. Each touch move
 * turns the first touch into an angle in degrees, wraps it, rotates RotationNode (which carries
 * the handle sprites) and plays a tick on every other noticeable change. Lifting the touch pops
 * out the parent if it implements IGameLayerInterface. The children and the touch listener are
 * created in AddedToScene, so UpdatePlayerColor and the handlers rely on that having run.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CocosSharp;

using View = Android.Views.View;
using Android.Graphics;
using Android.Views;

namespace WelmeZo
{
    public class YawCalibrationButton : CCSprite, IVariableColor
    {
        CCSprite SymbolGlow;
        CCSprite Symbol;

        CCNode RotationNode;

        CCSprite ButtonBack;
        CCSprite ButtonMid;
        CCSprite ButtonFront;
        CCSprite ButtonArrows;

        CCEventListenerTouchAllAtOnce TouchListener;

        private float _yawAngle = 0;
        /// <summary>
        /// Wraps by a single 360-degree step: -90 is stored as 270 and 370 as 10, while exactly 360
        /// stays 360 because the test is strict.
        /// </summary>
        public float YawAngle { get
            {
                return _yawAngle;
            }
            private set
            {
                _yawAngle = value;
                if (_yawAngle > 360)
                {
                    _yawAngle -= 360;
                }
                if(_yawAngle < 0)
                {
                    _yawAngle += 360;
                }
            }
        }

        /// <summary>
        /// Starts false, so the first noticeable move is silent.
        /// </summary>
        bool CanPlaySound;

        public YawCalibrationButton() : base("images/APKA DATA/YAW CALIBRATION/yaw_calibration_circle.png")
        {
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();
            AddAssets();
            UpdatePlayerColor();
        }

        private void AddAssets()
        {
            SymbolGlow = new CCSprite("images/APKA DATA/YAW CALIBRATION/yaw_calibration_symbol_glow.png");
            SymbolGlow.Position = ContentSize.Center;
            AddChild(SymbolGlow);

            Symbol = new CCSprite("images/APKA DATA/YAW CALIBRATION/yaw_calibration_symbol.png");
            Symbol.Position = ContentSize.Center;
            AddChild(Symbol);

            RotationNode = new CCNode();
            RotationNode.Position = ContentSize.Center;
            AddChild(RotationNode);

            ButtonBack = new CCSprite("images/APKA DATA/YAW CALIBRATION/yaw_calibration_button_back.png");
            // Placed 45 units inside the circle's left edge, relative to the centre, so rotating
            // RotationNode moves the handle around a ring of radius ContentSize.Center.X minus 45;
            // a rotation of 0 keeps it on the left.
            ButtonBack.Position = new CCPoint(-ContentSize.Center.X+45, 0);
            RotationNode.AddChild(ButtonBack, 10);

            ButtonMid = new CCSprite("images/APKA DATA/YAW CALIBRATION/yaw_calibration_button_mid.png");
            ButtonMid.Position = ButtonBack.ContentSize.Center;
            ButtonBack.AddChild(ButtonMid);

            ButtonFront = new CCSprite("images/APKA DATA/YAW CALIBRATION/yaw_calibration_button_front.png");
            ButtonFront.Position = ButtonBack.ContentSize.Center;
            ButtonBack.AddChild(ButtonFront);

            ButtonArrows = new CCSprite("images/APKA DATA/YAW CALIBRATION/yaw_calibration_arrows.png");
            ButtonArrows.Position = new CCPoint(48, ButtonBack.ContentSize.Center.Y);
            ButtonBack.AddChild(ButtonArrows);

            //Add event listeners
            TouchListener = new CCEventListenerTouchAllAtOnce();
            TouchListener.OnTouchesMoved += HandleTouchMoved;
            TouchListener.OnTouchesEnded += HandleTouchEnded;
            AddEventListener(TouchListener, this);
        }

        public void UpdatePlayerColor()
        {
            if (GlobalVariables.CurrentPlayer != null)
            {
                // Only the circle, ButtonMid and ButtonArrows take the player colour; the other
                // sprites keep their texture colours.
                CCColor3B playerColor = GlobalVariables.CurrentPlayer.GetColor();

                this.Color = playerColor;
                ButtonMid.Color = playerColor;
                ButtonArrows.Color = playerColor;
            }
        }

        private void HandleTouchMoved(List<CCTouch> touches, CCEvent e)
        {
            CCTouch touch = touches.FirstOrDefault();
            CCPoint touchLocation = touch.Location;
            
            CCPoint vec1 = RotationNode.PositionWorldspace;
            CCPoint vec2 = RotationNode.PositionWorldspace - new CCPoint(1, 0);

            CCPoint rel1 = vec1 - touchLocation;
            // rel2 is always (1, 0) and rel1 points from the touch to the centre; a touch straight
            // left of the centre gives an angle of 0, which matches the handle's rest position.
            CCPoint rel2 = vec1 - vec2;

            float cross = CCPoint.AngleSigned(rel1, rel2);
            // 57.295776 is 180/π and turns the radians from AngleSigned into degrees.
            YawAngle = cross * 57.295776f;

            // Compares the new angle with the rotation set on the previous move, since Rotation is
            // only updated below.
            if (Math.Abs(RotationNode.RotationX - YawAngle) > 0.15f)
            {
                if (CanPlaySound)
                {
                    GlobalVariables.AudioEngine.PlaySound("tick.mp3");
                }

                // Toggling makes the tick sound on every second move past the 0.15-degree
                // threshold.
                CanPlaySound = !CanPlaySound;
            }
            RotationNode.Rotation = YawAngle;
        }

        private void HandleTouchEnded(List<CCTouch> touches, CCEvent e)
        {
            if(this.Parent is IGameLayerInterface)
            {
                (this.Parent as IGameLayerInterface).PopOut();
            }
        }
    }
} 
