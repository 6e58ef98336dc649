/*
 * Simulated hold-over-base exercise. After auto take-off, a 0.1 s loop calls ProcessScore, which
 * raises Score while Distance() is under 100, until Score reaches 100. The player is then prompted
 * once to land. HandleAutoLandClick lands only at full score, waits for the drone's actions to
 * finish and ends the level. Score, LandPromptShown and ScoreSpeaked are shared by the loop, the
 * landing handler and Reset.
 */
using System;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo

{
    public class DroneAcademySimulatorHoldBase : AcademySimulatorLayer

    {
        protected TimerLabel TimeLabel;
        protected int Score;
        CCLabel TextLabel;
        /// <summary>
        /// Latch that makes each multiple of 20 be announced once, even when the score stays on it
        /// for several ticks.
        /// </summary>
        bool ScoreSpeaked;
        bool LandPromptShown;
        public DroneAcademySimulatorHoldBase()
        {
            Score = 0;
        }
        protected override void AddedToScene()
        {
            base.AddedToScene();
        }

        protected override void AddButtons()
        {
            base.AddButtons();
            AutoLandButton.Click_ended += HandleAutoLandClick;
            AutoLandButton.Visible = false;
            AutoLandButton.Disable();
        }
        protected override void AddAssets()

        {

            TimeLabel = new TimerLabel("00:00:00", "fonts/Montserrat-SemiBold.ttf", 45);
            TimeLabel.Position = new CCPoint(VisibleBoundsWorldspace.MidX - TimeLabel.ContentSize.Width / 2, VisibleBoundsWorldspace.MaxY - 80);
            TimeLabel.AnchorPoint = new CCPoint(0, 0.5f);
            AddChild(TimeLabel);
            TextLabel = LabelCreator.CreateLabel("", "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Center);
            TextLabel.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MaxY - 120);
            TextLabel.Visible = false;

            AddChild(TextLabel);

            base.AddAssets();
            LevelProgressBar.Visible = true;
            LevelProgressBar.PositionX = VisibleBoundsWorldspace.MidX;
            LevelProgressBar.PositionY = TimeLabel.PositionY - 75;

            // The drone starts at MidY − 150 and the base sits at MidY + 50, 200 units higher.
            SetPosition(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MidY - 150);
            Base.PositionY = VisibleBoundsWorldspace.MidY + 50;

        }

        protected override void HandleAutoTakeoffClick(object sender, EventArgs args)

        {

            base.HandleAutoTakeoffClick(sender, args);

            AutoStartButton.Disable();

            AutoStartButton.Visible = false;

            AutoLandButton.Enable();

            AutoLandButton.Visible = true;

            TextLabel.Visible = false;

            Score = 0;

            LandPromptShown = false;

            TimeLabel.resetTimer();

            TimeLabel.startTimer();


            Speaker.speak(AppResources.HoverOverBase);

            Schedule(dt =>

            {

                if (Score < 100)

                {

                    // Scoring waits until no action is running on Drone.
                    if (Drone.NumberOfRunningActions == 0)

                    {



                        ProcessScore();

                    }

                }

                else if (!LandPromptShown)

                {

                    // The flag is set first, so the prompt and button swap run only on the first
                    // tick after Score reaches 100.
                    LandPromptShown = true;

                    Speaker.speak(AppResources.YouCanLandNow);

                    TimeLabel.stopTimer();



                    AutoLandButton.Visible = true;

                    AutoLandButton.Enable();



                    AutoStartButton.Visible = false;

                    AutoStartButton.Disable();

                    StartAutolandPulsate();

                }



            }, 0.1f);

        }



        protected override void HandleAutoLandClick(object sender, EventArgs args)

        {

            // Landing clicks are ignored until the score is full.
            if (Score == 100)

            {

                StopAutolandPulsate();

                AutoLand(this.X, this.Y, 0);

                TimeLabel.stopTimer();



                // UnscheduleAll cancels the scoring loop before the landing poll is scheduled; the
                // poll unschedules itself once the drone's actions finish.
                this.UnscheduleAll();



                Schedule(r =>

                {

                    if (Drone.NumberOfRunningActions == 0)

                    {
                        StopAllProp();

                        AutoStartButton.Enable();

                        if (Score == 100)

                        {

                            EndLevel(TimeLabel.Time, false);

                        }

                        UnscheduleAll();

                    }



                }, 0.01f);

            }
        }



        public override void Reset()

        {

            Score = 0;

            TimeLabel.resetTimer();

            LevelProgressBar.Percentage = Score;

            Drone.Scale = baseScale;



            SetPosition(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MidY - 150);

            BackspaceButton.Enable();


            AutoStartButton.Enable();

            AutoStartButton.Visible = true;



            AutoLandButton.Disable();

            AutoLandButton.Visible = false;

        }

        protected void ProcessScore()
        {
            if (Distance() < 100)
            {

                Score++;
                // Each in-range tick adds 1, with the sound on every second point, so 100
                // qualifying ticks (10 s) fill the bar.
                if (Score % 2 == 0)
                {
                    GlobalVariables.AudioEngine.PlaySound("Charged.mp3");
                }
            }
            if (Score>100)
            {
                Score = 100; 
            }
            if (Score % 20 == 0 && !ScoreSpeaked)
            {
                if (Score != 100)
                {
                    Speaker.speak(AppResources.YourScoreIs + " " + Score);
                }
                else
                {
                    Speaker.speak(AppResources.YourScoreIs + " 100 " + AppResources.YouCanLandNow);
                }

                ScoreSpeaked = true;
            }

            // Moving off a multiple of 20 re-arms the latch, so 40 is announced once and 60 is
            // announced on arrival.
            if (Score % 20 != 0)
            {

                ScoreSpeaked = false;

            }

            // The bar animates over 0.1 s, matching the loop interval.
            CCProgressFromTo progressFromTo = new CCProgressFromTo(0.1f, LevelProgressBar.Percentage, Score);
            LevelProgressBar.ProgressBar.AddAction(progressFromTo);

            LevelProgressBar.Percentage = Score;
        }
        protected override int CalculateScore(int time)
        {
            // For example, 14 999 ms becomes 14 s and 3 stars; under 25 s gives 2 stars, under 30
            // s gives 1, and later gives 0.
            time = time / 1000;

            int starsNumber = 0;



            if (time < 15)

            {

                starsNumber = 3;

            }

            else if (time < 25)

            {

                starsNumber = 2;

            }

            else if (time < 30)

            {

                starsNumber = 1;

            }

            return starsNumber;

        }

    }

}
