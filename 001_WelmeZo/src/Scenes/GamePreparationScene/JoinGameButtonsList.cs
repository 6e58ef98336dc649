/*
 * Lists discovered games as join buttons in a horizontal row, each with a name label under it, and
 * drops any button not refreshed for more than 3 seconds. Each button holds its game info and its
 * own stopwatch, which ResetTimeout restarts; the manager checks all buttons once a second after
 * it joins a scene.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using CocosSharp;

namespace WelmeZo {

    public class JoinGameButton : Button {

        Stopwatch TimeoutStopwatch;

        public AvailableGameInfo CurrentGameInfo { get; private set; }
        public bool ConnectionTimeout { get { return TimeoutStopwatch.ElapsedMilliseconds > 3000; } }

        public JoinGameButton(string file, AvailableGameInfo info) : base(file) {
            CurrentGameInfo = info;
            TimeoutStopwatch = new Stopwatch();
            TimeoutStopwatch.Start();
        }

        public void ResetTimeout() {
            TimeoutStopwatch.Restart();
        }
    }

    public class JoinGameButtonsManager : CCNode{

        /// <summary>
        /// joinGameButtons and gameNameLabels are parallel lists where index i of one belongs to
        /// index i of the other, so buttons must be added through AddJoinButton and not directly to
        /// JoinGameButtonList.
        /// </summary>
        private List<JoinGameButton> joinGameButtons = new List<JoinGameButton>();
        public List<JoinGameButton> JoinGameButtonList { get { return joinGameButtons; } }
        private List<CCLabel> gameNameLabels = new List<CCLabel>();
        float buttonDistance = 210.0f;

        public JoinGameButtonsManager() : base(){ }

        protected override void AddedToScene()
        {
            base.AddedToScene();
            Schedule(ScheduleRemovingTimeoutButtons, 1.0f);
        }

        public void AddJoinButton(JoinGameButton btn) {

            JoinGameButtonList.Add(btn);
            AddChild(btn);

            CCLabel gameNameLabel = LabelCreator.CreateLabel(btn.CurrentGameInfo.GameName, "fonts/Montserrat-SemiBold.ttf",
            20f, CCTextAlignment.Center);
            gameNameLabel.PositionY = -100;
            AddChild(gameNameLabel);
            gameNameLabels.Add(gameNameLabel);
        }

        private void RemoveTimeoutButtons()
        {
            // Walks backward so RemoveAt does not shift entries still to be checked, and removes
            // the label at the same index to keep both lists aligned.
            for (int i = JoinGameButtonList.Count - 1; i >= 0; --i)
            {
                if (JoinGameButtonList[i].ConnectionTimeout == true)
                {
                    JoinGameButtonList[i].RemoveFromParent(true);
                    JoinGameButtonList[i].Dispose();
                    JoinGameButtonList.RemoveAt(i);

                    gameNameLabels[i].RemoveFromParent(true);
                    gameNameLabels[i].Dispose();
                    gameNameLabels.RemoveAt(i);
                }
            }
        }

        public void RefreshButtons()
        {
            for (int i = 0; i < JoinGameButtonList.Count; ++i)
            {
                // Buttons and labels share x = 200 + 210 * i, so the third entry (i = 2) sits at
                // 620.
                JoinGameButtonList[i].PositionX = 200 + buttonDistance * i;
                gameNameLabels[i].PositionX = 200 + buttonDistance * i;
            }
        }

        public JoinGameButton Find(Predicate<JoinGameButton> predicate)
        {
            return JoinGameButtonList.Find(predicate);
        }

        private void ScheduleRemovingTimeoutButtons(float delta)
        {
            RemoveTimeoutButtons();
        }
    }
}
