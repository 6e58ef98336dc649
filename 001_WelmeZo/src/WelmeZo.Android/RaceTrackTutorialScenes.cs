using System;
using System.Collections.Generic;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    /// <summary>
    /// The race tutorial steps of RacePreparationLayer's info button: building the race track (bases in the room,
    /// add, delete and recolor a base), the start and the race itself. Like their siblings in
    /// BaseRaceMultiplayerScene.cs each is the race preparation screen with the part it explains left bright;
    /// the step's animation runs on the scene, so it stops while the tutorial window shows another step.
    /// </summary>
    public abstract class RaceTrackTutorialScene : BaseRaceMultiplayerScene
    {
        /// <summary>
        /// The colors of Checkpoint1..4.
        /// </summary>
        protected static readonly CCColor3B[] TrackColors = { CCColor3B.Red, CCColor3B.Green, CCColor3B.Blue, new CCColor3B(0, 255, 255) };

        protected RaceCheckpointSprite[] Track;
        protected CCSprite Finger;

        /// <summary>
        /// Middle of the free right part of the screen, where the room or the race is drawn.
        /// </summary>
        protected CCPoint RoomCenter { get { return new CCPoint(VisibleBoundsWorldspace.MaxX - 280, VisibleBoundsWorldspace.MidY + 60); } }

        protected override void AddedToScene()
        {
            base.AddedToScene();
            Track = new[] { Checkpoint1, Checkpoint2, Checkpoint3, Checkpoint4 };
        }

        /// <summary>
        /// Shows the step: its title and text, everything but the given nodes faded.
        /// </summary>
        protected void ShowStep(string title, string text, params CCNode[] brightNodes)
        {
            GameNameLabel.Text = title.ToUpper();
            Label.Text = text.ToUpper();

            var nodesToShowAfterFade = new List<CCNode>(brightNodes) { GameNameLabel, Label };
            FadeAllWithException(nodesToShowAfterFade);
        }

        protected void ShowWholeTrack()
        {
            Checkpoint3.Visible = true;
            Checkpoint4.Visible = true;
            AddCheckpointSprite.Visible = false;
        }

        protected void AddFinger()
        {
            Finger = new CCSprite("TUTORIALS/ACADEMY 2/Finger.png");
            Finger.AnchorPoint = new CCPoint(0, 1);
            AddChild(Finger, 50);
        }

        /// <summary>
        /// Finger position touching the point.
        /// </summary>
        protected static CCPoint FingerAt(CCPoint point)
        {
            return point + new CCPoint(5, -5);
        }

        protected static CCFiniteTimeAction FingerTap()
        {
            var press = new CCMoveBy(0.2f, new CCPoint(-8, 8));
            return new CCSequence(press, press.Reverse());
        }

        protected static CCFiniteTimeAction Wait(float duration)
        {
            return new CCMoveBy(duration, CCPoint.Zero);
        }

        /// <summary>
        /// The places of the four bases around the room, in the order of the track.
        /// </summary>
        protected CCPoint[] RoomPlaces()
        {
            return new[]
            {
                RoomCenter + new CCPoint(-180, 110),
                RoomCenter + new CCPoint(180, 110),
                RoomCenter + new CCPoint(180, -110),
                RoomCenter + new CCPoint(-180, -110)
            };
        }

        /// <summary>
        /// The room seen from above: the player in the middle, the track line and the four bases at their places.
        /// </summary>
        protected CCSprite[] AddRoom()
        {
            CCPoint[] places = RoomPlaces();

            var trackDrawNode = new CCDrawNode();
            for (int i = 0; i < places.Length; i++)
            {
                trackDrawNode.DrawLine(places[i], places[(i + 1) % places.Length], 2, new CCColor4B(255, 255, 255, 80));
            }
            AddChild(trackDrawNode);

            var playerSprite = new CCSprite("TUTORIALS/MULTIPLAYER/man_top.png");
            playerSprite.Position = RoomCenter;
            playerSprite.Scale = 0.6f;
            AddChild(playerSprite);

            var bases = new CCSprite[places.Length];
            for (int i = 0; i < places.Length; i++)
            {
                bases[i] = new CCSprite("TUTORIALS/MULTIPLAYER/RACE/base_top.png");
                bases[i].Position = places[i];
                bases[i].Scale = 0.4f;
                bases[i].Color = TrackColors[i];
                AddChild(bases[i]);
            }
            return bases;
        }

        /// <summary>
        /// Marks the checkpoint to fly to next, as the race screen does.
        /// </summary>
        protected static void SelectCheckpoint(RaceCheckpointSprite[] checkpoints, int index, float scale)
        {
            for (int i = 0; i < checkpoints.Length; i++)
            {
                checkpoints[i].Color = i == index ? CCColor3B.White : new CCColor3B(100, 100, 100);
                checkpoints[i].Scale = i == index ? scale * 1.5f : scale;
            }
        }
    }

    public class BaseDistributionRaceScene : RaceTrackTutorialScene
    {
        public BaseDistributionRaceScene()
        {
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            ShowWholeTrack();
            ShowStep(AppResources.RaceTrack, AppResources.BaseDistributionRace, RaceTrackLabel, Checkpoint1, Checkpoint2, Checkpoint3, Checkpoint4);

            CCSprite[] bases = AddRoom();
            CCPoint[] places = RoomPlaces();

            // The bases are carried one by one from the player to their places, the track's checkpoint lights up
            var steps = new List<CCFiniteTimeAction>();
            steps.Add(new CCCallFunc(() =>
            {
                foreach (CCSprite baseSprite in bases)
                {
                    baseSprite.Position = RoomCenter;
                    baseSprite.Visible = false;
                }
            }));
            steps.Add(Wait(0.5f));
            for (int i = 0; i < bases.Length; i++)
            {
                CCSprite baseSprite = bases[i];
                CCPoint place = places[i];
                RaceCheckpointSprite checkpoint = Track[i];
                steps.Add(new CCCallFunc(() =>
                {
                    baseSprite.Visible = true;
                    baseSprite.RunAction(new CCEaseSineInOut(new CCMoveTo(0.6f, place)));
                    checkpoint.RunAction(new CCSequence(new CCScaleTo(0.3f, 0.55f), new CCScaleTo(0.3f, 0.4f)));
                }));
                steps.Add(Wait(0.8f));
            }
            steps.Add(Wait(2f));

            RepeatForever(new CCSequence(steps.ToArray()));
        }
    }

    public class AddBaseRaceScene : RaceTrackTutorialScene
    {
        public AddBaseRaceScene()
        {
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            RaceCheckpointInfo.Visible = true;
            ShowStep(AppResources.RaceTrack, AppResources.AddBase, RaceTrackLabel, Checkpoint1, Checkpoint2, Checkpoint3, AddCheckpointSprite, RaceCheckpointInfo);
            AddFinger();

            // Tap + : a new base joins the track and + moves behind it
            var reset = new CCCallFunc(() =>
            {
                Checkpoint3.Visible = false;
                AddCheckpointSprite.PositionX = Checkpoint3.PositionX;
                Finger.Position = FingerAt(AddCheckpointSprite.Position);
            });
            var tap = new CCCallFunc(() => Finger.RunAction(FingerTap()));
            var addBase = new CCCallFunc(() =>
            {
                Checkpoint3.Visible = true;
                Checkpoint3.Scale = 0;
                Checkpoint3.RunAction(new CCScaleTo(0.3f, 0.4f));
                AddCheckpointSprite.PositionX = Checkpoint4.PositionX;
                Finger.RunAction(new CCMoveTo(0.3f, FingerAt(Checkpoint3.Position) + new CCPoint(0, -40)));
            });

            RepeatForever(new CCSequence(reset, Wait(1f), tap, Wait(0.4f), addBase, Wait(2f)));
        }
    }

    public class DeleteBaseRaceScene : RaceTrackTutorialScene
    {
        public DeleteBaseRaceScene()
        {
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            Checkpoint3.Visible = true;
            DeleteSprite.Visible = true;
            AddCheckpointSprite.PositionX = Checkpoint4.PositionX;
            RaceCheckpointInfo.Visible = true;
            ShowStep(AppResources.RaceTrack, AppResources.DeleteBase, RaceTrackLabel, Checkpoint1, Checkpoint2, Checkpoint3, DeleteSprite, RaceCheckpointInfo);
            AddFinger();

            // Drag the last base onto the X: it leaves the track and + takes its place
            CCPoint home = Checkpoint3.Position;
            var reset = new CCCallFunc(() =>
            {
                Checkpoint3.Position = home;
                Checkpoint3.Visible = true;
                AddCheckpointSprite.PositionX = Checkpoint4.PositionX;
                Finger.Position = FingerAt(home);
            });
            var drag = new CCCallFunc(() =>
            {
                Checkpoint3.RunAction(new CCEaseSineInOut(new CCMoveTo(1f, DeleteSprite.Position)));
                Finger.RunAction(new CCEaseSineInOut(new CCMoveTo(1f, FingerAt(DeleteSprite.Position))));
            });
            var delete = new CCCallFunc(() =>
            {
                Checkpoint3.Visible = false;
                AddCheckpointSprite.PositionX = home.X;
                float scale = DeleteSprite.ScaleX;
                DeleteSprite.RunAction(new CCSequence(new CCScaleTo(0.15f, scale * 1.4f), new CCScaleTo(0.15f, scale)));
            });

            RepeatForever(new CCSequence(reset, Wait(1f), drag, Wait(1.1f), delete, Wait(2f)));
        }
    }

    public class ChangeBaseColorRaceScene : RaceTrackTutorialScene
    {
        BaseCircle RealBase;
        CCLabel MatchBasesLabel;

        List<CCColor3B> FreeColors;
        int ColorIndex;

        public ChangeBaseColorRaceScene()
        {
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            Checkpoint3.Visible = true;
            AddCheckpointSprite.PositionX = Checkpoint4.PositionX;
            RaceCheckpointInfo.Visible = true;
            ShowStep(AppResources.RaceTrack, AppResources.ChangeBaseColor, RaceTrackLabel, Checkpoint1, Checkpoint2, Checkpoint3, RaceCheckpointInfo);
            AddFinger();
            Finger.Position = FingerAt(Checkpoint3.Position);

            // The real base, set to the color the track shows
            RealBase = new BaseCircle(TrackColors[2], "TUTORIALS/BASIC/base.png", 75);
            RealBase.Scale = 0.6f;
            RealBase.Position = RoomCenter + new CCPoint(0, 40);
            AddChild(RealBase);
            RealBase.StartAnimation();

            MatchBasesLabel = LabelCreator.CreateLabel(AppResources.MatchBasesColor.ToUpper(), "fonts/Montserrat-SemiBold.ttf", 15, CCTextAlignment.Center);
            MatchBasesLabel.Position = RoomCenter + new CCPoint(0, -110);
            AddChild(MatchBasesLabel);

            // A tapped base takes the next color no other base of the track has
            FreeColors = MultiplayerHelper.GenerateAllBaseColorList();
            FreeColors.Remove(TrackColors[0]);
            FreeColors.Remove(TrackColors[1]);
            ColorIndex = FreeColors.IndexOf(TrackColors[2]);

            var tap = new CCCallFunc(() => Finger.RunAction(FingerTap()));
            var changeCheckpoint = new CCCallFunc(() =>
            {
                ColorIndex = (ColorIndex + 1) % FreeColors.Count;
                CCColor3B color = FreeColors[ColorIndex];
                Checkpoint3.ChangeStatus(color, MultiplayerHelper.GetPowerUpTextFromColor(color));
            });
            var changeRealBase = new CCCallFunc(() => RealBase.ChangeColor(FreeColors[ColorIndex]));

            RepeatForever(new CCSequence(Wait(0.8f), tap, Wait(0.3f), changeCheckpoint, Wait(0.8f), changeRealBase, Wait(0.8f)));
        }
    }

    public class StartRaceScene : RaceTrackTutorialScene
    {
        CCSprite GroundLine;
        CCSprite DroneSprite;
        CCLabel CountdownLabel;

        public StartRaceScene()
        {
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            ShowStep(AppResources.Race, AppResources.RaceStarting, RaceTrackLabel, Checkpoint1, Checkpoint2);

            GroundLine = new CCSprite("TUTORIALS/ground line.png");
            GroundLine.Position = RoomCenter + new CCPoint(0, -120);
            AddChild(GroundLine);

            DroneSprite = new CCSprite("TUTORIALS/MULTIPLAYER/RACE/drone_side.png");
            DroneSprite.AnchorPoint = new CCPoint(0.5f, 0);
            DroneSprite.Scale = 0.6f;
            AddChild(DroneSprite);

            CountdownLabel = LabelCreator.CreateLabel("", "fonts/Montserrat-SemiBold.ttf", 45, CCTextAlignment.Center);
            CountdownLabel.Position = RoomCenter + new CCPoint(0, 150);
            AddChild(CountdownLabel);

            // Countdown as on the race screen, the drones take off on START
            var steps = new List<CCFiniteTimeAction>();
            steps.Add(new CCCallFunc(() =>
            {
                DroneSprite.StopAllActions();
                DroneSprite.Position = GroundLine.Position;
            }));
            for (int secondsLeft = 3; secondsLeft > 0; secondsLeft--)
            {
                string text = secondsLeft.ToString();
                steps.Add(new CCCallFunc(() => CountdownLabel.Text = text));
                steps.Add(Wait(1f));
            }
            steps.Add(new CCCallFunc(() =>
            {
                CountdownLabel.Text = AppResources.Start.ToUpper();
                DroneSprite.RunAction(new CCEaseSineIn(new CCMoveBy(1.2f, new CCPoint(0, 160))));
            }));
            steps.Add(Wait(1.5f));
            steps.Add(new CCCallFunc(() => CountdownLabel.Text = string.Empty));
            steps.Add(Wait(1f));

            RepeatForever(new CCSequence(steps.ToArray()));
        }
    }

    public class CheckpointPickUpRaceScene : RaceTrackTutorialScene
    {
        CCSprite DroneSprite;

        public CheckpointPickUpRaceScene()
        {
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            ShowWholeTrack();
            ShowStep(AppResources.Race, AppResources.CollectCheckpoints, RaceTrackLabel, Checkpoint1, Checkpoint2, Checkpoint3, Checkpoint4);

            CCSprite[] bases = AddRoom();
            CCPoint[] places = RoomPlaces();

            DroneSprite = new CCSprite("TUTORIALS/MULTIPLAYER/RACE/drone_top_landed.png");
            DroneSprite.Position = RoomCenter + new CCPoint(0, -60);
            DroneSprite.Scale = 0.4f;
            AddChild(DroneSprite, 10);

            // The drone flies over the bases in the order of the track; each one it reaches is collected
            var steps = new List<CCFiniteTimeAction>();
            steps.Add(new CCCallFunc(() => SelectCheckpoint(Track, 0, 0.4f)));
            for (int i = 0; i < places.Length; i++)
            {
                int index = i;
                steps.Add(new CCCallFunc(() => FlyTo(places[index])));
                steps.Add(Wait(1.1f));
                steps.Add(new CCCallFunc(() => CollectCheckpoint(bases[index], index)));
                steps.Add(Wait(0.7f));
            }

            RepeatForever(new CCSequence(steps.ToArray()));
        }

        void FlyTo(CCPoint place)
        {
            CCPoint direction = place - DroneSprite.Position;
            float angle = 90 - (float)(Math.Atan2(direction.Y, direction.X) * 180 / Math.PI);
            DroneSprite.RunAction(new CCRotateTo(0.3f, angle));
            DroneSprite.RunAction(new CCEaseSineInOut(new CCMoveTo(1f, place)));
        }

        void CollectCheckpoint(CCSprite baseSprite, int index)
        {
            CCColor3B color = TrackColors[index];
            string powerUp = MultiplayerHelper.GetPowerUpTextFromColor(color);

            // The drone shows the base's color for a moment
            DroneSprite.Color = color;
            DroneSprite.ScheduleOnce(delta => DroneSprite.Color = CCColor3B.White, 0.5f);

            var pickUpLabel = LabelCreator.CreateLabel(
                string.IsNullOrEmpty(powerUp) ? AppResources.Checkpoint.ToUpper() : AppResources.CheckpointWithPowerup.ToUpper() + "\n" + powerUp.ToUpper(),
                "fonts/Montserrat-SemiBold.ttf", 15, CCTextAlignment.Center);
            pickUpLabel.Position = baseSprite.Position + new CCPoint(0, 50);
            pickUpLabel.Color = color;
            AddChild(pickUpLabel, 20);
            pickUpLabel.RunAction(new CCSequence(new CCSpawn(new CCMoveBy(1f, new CCPoint(0, 30)), new CCFadeOut(1f)), new CCRemoveSelf()));

            SelectCheckpoint(Track, (index + 1) % Track.Length, 0.4f);
        }
    }

    public class RaceInProgressRaceScene : RaceTrackTutorialScene
    {
        const int LapCount = 2;
        const float RingRadius = 130;

        CCNode Ring;
        RaceCheckpointSprite[] RingCheckpoints;
        CCLabel TimeLabel;

        int CurrentCheckpoint;
        int LapsCompleted;
        bool Racing;
        float RaceTime;

        public RaceInProgressRaceScene()
        {
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            ShowStep(AppResources.Race, LapText());

            // The race screen: the checkpoints round the time, the next one big
            Ring = new CCNode();
            Ring.Position = RoomCenter;
            AddChild(Ring);

            RingCheckpoints = new RaceCheckpointSprite[TrackColors.Length];
            float rotateOffsetAngle = -360f / TrackColors.Length;
            for (int i = 0; i < TrackColors.Length; i++)
            {
                RingCheckpoints[i] = new RaceCheckpointSprite();
                RingCheckpoints[i].Position = CCPoint.RotateByAngle(new CCPoint(0, RingRadius), CCPoint.Zero, (float)(i * rotateOffsetAngle * Math.PI / 180));
                Ring.AddChild(RingCheckpoints[i]);
                RingCheckpoints[i].ChangeStatus(TrackColors[i], MultiplayerHelper.GetPowerUpTextFromColor(TrackColors[i]));
            }

            TimeLabel = LabelCreator.CreateLabel(MultiplayerHelper.MillisecondsToTime(0), "fonts/Montserrat-SemiBold.ttf", 30, CCTextAlignment.Center);
            TimeLabel.Position = RoomCenter;
            AddChild(TimeLabel);

            StartRace();

            var steps = new List<CCFiniteTimeAction>();
            steps.Add(new CCCallFunc(StartRace));
            for (int i = 0; i < LapCount * TrackColors.Length; i++)
            {
                steps.Add(Wait(1.2f));
                steps.Add(new CCCallFunc(CollectCheckpoint));
            }
            steps.Add(Wait(3f));

            RepeatForever(new CCSequence(steps.ToArray()));
            Schedule(ScheduleRaceTime, 0.05f);
        }

        string LapText()
        {
            return $"{AppResources.Laps}: {LapsCompleted} of {LapCount}";
        }

        void StartRace()
        {
            CurrentCheckpoint = 0;
            LapsCompleted = 0;
            RaceTime = 0;
            Racing = true;

            Ring.Rotation = 0;
            foreach (RaceCheckpointSprite checkpoint in RingCheckpoints)
            {
                checkpoint.Rotation = 0;
            }
            SelectCheckpoint(RingCheckpoints, CurrentCheckpoint, 0.35f);
            Label.Text = LapText().ToUpper();
        }

        void CollectCheckpoint()
        {
            CurrentCheckpoint++;
            if (CurrentCheckpoint == RingCheckpoints.Length)
            {
                CurrentCheckpoint = 0;
                LapsCompleted++;
            }

            // The ring turns the next checkpoint to the top, the checkpoints stay upright
            float rotateAngle = -360f / RingCheckpoints.Length;
            Ring.RunAction(new CCRotateBy(0.3f, rotateAngle));
            foreach (RaceCheckpointSprite checkpoint in RingCheckpoints)
            {
                checkpoint.RunAction(new CCRotateBy(0.3f, -rotateAngle));
            }

            if (LapsCompleted >= LapCount)
            {
                Racing = false;
                SelectCheckpoint(RingCheckpoints, -1, 0.35f);
                Label.Text = AppResources.RaceCompletedYouCanLandNow.ToUpper();
            }
            else
            {
                SelectCheckpoint(RingCheckpoints, CurrentCheckpoint, 0.35f);
                Label.Text = LapText().ToUpper();
            }
        }

        void ScheduleRaceTime(float delta)
        {
            if (Racing)
            {
                RaceTime += delta;
                TimeLabel.Text = MultiplayerHelper.MillisecondsToTime((long)(RaceTime * 1000));
            }
        }
    }
}
