/*
 * Shows signal strength as one of five bar sprites over an empty background, tinted in the current
 * player's colour or white. Every three seconds while connected, it hides all bars and shows the
 * one whose 10-step RSSI band holds the stored reading. It then calls UpdateRSSI. While
 * disconnected, all bars stay hidden.
 */
using System.Collections.Generic;

using CocosSharp;

namespace WelmeZo
{
    public class SignalStatusIndicator : CCSprite
    {
        private List<CCSprite> SignalSpriteList;

        public SignalStatusIndicator() : base("images/APKA DATA/FREE FLIGHT/signal_empty.png")
        {
            SignalSpriteList = new List<CCSprite>();
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            //Creating and positioning the sprites
            for (int i = 0; i < 5; i++)
            {
                // Index i loads file signal(i+1), so list index 0 is the lowest band.
                CCSprite SignalSprite = new CCSprite("images/APKA DATA/FREE FLIGHT/signal" + (i + 1) + ".png");
                SignalSprite.Position = ContentSize.Center;
                SignalSprite.Visible = false;

                AddChild(SignalSprite);
                SignalSpriteList.Add(SignalSprite);
            }

            Schedule(ScheduleSignalChange, 3f);
        }

        private void ScheduleSignalChange(float delta)
        {
            if (App.BluetoothLE.Connected)
            {
                int RSSI = App.BLEMessage.MwGui.rssi2;

                HideAll();

                ChangeColor();

                // For example, a reading of -85 falls in [-90, -80) and shows index 1. Readings of
                // -60 or higher show index 4, and readings below -100 show nothing.
                if (RSSI >= -100 && RSSI < -90)
                {
                    SignalSpriteList[0].Visible = true;
                }
                else if (RSSI >= -90 && RSSI < -80)
                {
                    SignalSpriteList[1].Visible = true;
                }
                else if (RSSI >= -80 && RSSI < -70)
                {
                    SignalSpriteList[2].Visible = true;
                }
                else if (RSSI >= -70 && RSSI < -60)
                {
                    SignalSpriteList[3].Visible = true;
                }
                else if (RSSI >= -60)
                {
                    SignalSpriteList[4].Visible = true;
                }

                // The bar above reflects the reading already stored. UpdateRSSI is called after
                // it, so any new value appears at the next tick at the earliest.
                App.BluetoothLE.UpdateRSSI();
            }
            else
            {
                HideAll();
            }
        }

        private void ChangeColor()
        {
            CCColor3B Color = (GlobalVariables.CurrentPlayer != null) ? GlobalVariables.CurrentPlayer.GetColor() : CCColor3B.White;

            for (int i = 0; i < SignalSpriteList.Count; i++)
            {
                SignalSpriteList[i].Color = Color;
            }
        }

        private void HideAll()
        {
            for (int i = 0; i < SignalSpriteList.Count; i++)
            {
                SignalSpriteList[i].Visible = false;
            }
        }
    }
}
