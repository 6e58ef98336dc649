/*
 * Extends the tutorial scene with a video option. It draws a play frame, a button, a caption and
 * an "or" label, and any touch that ends inside the frame opens the stored URL.
 */
using CocosSharp;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace WelmeZo
{
    public class VideoTutorialScene : TutorialScene
    {
        CCSprite VideoSprite, VideoFrameSprite;
        CCLabel VideoLabel, ORLabel;
        string URL;
        CCEventListenerTouchAllAtOnce TouchListener;
        public VideoTutorialScene(string url) : base()
        {
            // The URL is stored as given and parsed into a Uri only when the frame is tapped.
            URL = url;
        }
        protected override void AddedToScene()
        {
            base.AddedToScene();

            Label.Text = Localization.Resx.AppResources.ContinueWithAnimatedTutorial.ToUpper();

            VideoFrameSprite = new CCSprite(@"play_video_frame.png");
            VideoFrameSprite.Position = VisibleBoundsWorldspace.Center + new CCPoint(0, 125);
            AddChild(VideoFrameSprite);

            VideoSprite = new CCSprite(@"play_video_button.png");
            VideoSprite.Position = VideoFrameSprite.Position + new CCPoint(0, 20);
            AddChild(VideoSprite);

            VideoLabel = LabelCreator.CreateLabel(Localization.Resx.AppResources.WatchVideoTutorial.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20f, CCTextAlignment.Center);
            VideoLabel.Position = VideoFrameSprite.Position + new CCPoint(0, -50);
            VideoLabel.Scale = 0.9f;
            AddChild(VideoLabel);

            ORLabel = LabelCreator.CreateLabel(Localization.Resx.AppResources.Or.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 30f, CCTextAlignment.Center);
            ORLabel.Position = new CCPoint(VisibleBoundsWorldspace.Center.X, VisibleBoundsWorldspace.MinY + 250);
            AddChild(ORLabel);

            TouchListener = new CCEventListenerTouchAllAtOnce();
            TouchListener.OnTouchesEnded += OnTouchesEnded;
            AddEventListener(TouchListener);
        }

        private void OnTouchesEnded(List<CCTouch> touches, CCEvent args)
        {
            var touch = touches[0].Location;

            // Only the first touch is checked, and only the frame's bounds count as the hit area,
            // which covers the play button drawn inside it.
            if(VideoFrameSprite.BoundingBoxTransformedToWorld.ContainsPoint(touch))
            {
                Device.OpenUri(new Uri(URL));
            }
        }
    }
}
