/*
 * Host-side grid for assigning shared-control roles: one row per control and one column per
 * player. Column 0 is the local player; later columns hold clients in join order. Name labels and
 * row buttons share the same index, so AddPlayer and RemovePlayer change the labels and every row
 * together. ControlInfo and ServerControlInfo read each row's selected column to build the
 * clients' assignments and the host's own list.
 */
using System;

using CocosSharp;

using System.Net;

using System.Collections.Generic;

namespace WelmeZo
{
    public class SCControlGrid : CCNode
    {
        /// <summary>
        /// Builds one entry per client, skipping column 0. Each row whose selected column equals
        /// the client's index adds its control, and shooting adds both ActionA and ActionB.
        /// Throttle is never given to a client here.
        /// </summary>
        public List<SCControlInfo> ControlInfo
        {
            get
            {
                var ret = new List<SCControlInfo>();

                for (int i = 1; i < NameLabelList.Count; i++)
                {
                    var item = new SCControlInfo();
                    item.ClientIP = NameLabelList[i].Item1;
                    item.Name = NameLabelList[i].Item2.Text;

                    if (RollRow.SelectedIndex == i)
                        item.ControlsList.Add(SCControlType.Roll);

                    if (PitchRow.SelectedIndex == i)
                        item.ControlsList.Add(SCControlType.Pitch);

                    if (YawRow.SelectedIndex == i)
                        item.ControlsList.Add(SCControlType.Yaw);

                    if (ShootingRow.SelectedIndex == i)
                    {
                        item.ControlsList.Add(SCControlType.ActionA);
                        item.ControlsList.Add(SCControlType.ActionB);
                    }

                    ret.Add(item);
                }

                return ret;
            }
        }

        /// <summary>
        /// The host gets Throttle always, plus each row still selected at column 0, which is where
        /// every row starts.
        /// </summary>
        public List<SCControlType> ServerControlInfo
        {
            get
            {
                var ret = new List<SCControlType>();

                ret.Add(SCControlType.Throttle);

                if (RollRow.SelectedIndex == 0)
                    ret.Add(SCControlType.Roll);

                if (PitchRow.SelectedIndex == 0)
                    ret.Add(SCControlType.Pitch);

                if (YawRow.SelectedIndex == 0)
                    ret.Add(SCControlType.Yaw);

                if (ShootingRow.SelectedIndex == 0)
                {
                    ret.Add(SCControlType.ActionA);
                    ret.Add(SCControlType.ActionB);
                }

                return ret;
            }
        }

        /// <summary>
        /// True only if each client column is selected in at least one of roll, pitch, yaw or
        /// shooting. With no clients the loop never runs and the result is true.
        /// </summary>
        public bool EveryPlayerHasControl
        {
            get
            {
                for(int i = 1; i < NameLabelList.Count; i++) 
                {
                    if(RollRow.SelectedIndex != i && PitchRow.SelectedIndex != i && YawRow.SelectedIndex != i && ShootingRow.SelectedIndex != i)
                        return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Entry 0 is always the host, so a count above one means at least one client has joined.
        /// </summary>
        public bool EnoughPlayers => NameLabelList.Count > 1;

        /// <summary>
        /// The host entry has a null IP. Clients are matched by IPAddress.Equals in RemovePlayer.
        /// </summary>
        List<Tuple<IPAddress, CCLabel>> NameLabelList = new List<Tuple<IPAddress, CCLabel>>();

        SCControlRow ThrottleRow;

        SCControlRow RollRow;

        SCControlRow PitchRow;

        SCControlRow YawRow;

        SCControlRow ShootingRow;

        public SCControlGrid()
        {
            
        }

        protected override void AddedToScene()
        {
            base.AddedToScene();

            ThrottleRow = new SCControlRow("SHARED CONTROL/icon_throttle_control.png", "Throttle", false);
            ThrottleRow.Position = new CCPoint(0, 0);
            AddChild(ThrottleRow);

            RollRow = new SCControlRow("SHARED CONTROL/icon_roll_control.png", "Roll");
            RollRow.Position = new CCPoint(0, -100);
            AddChild(RollRow);

            PitchRow = new SCControlRow("SHARED CONTROL/icon_pitch_control.png", "Pitch");
            PitchRow.Position = new CCPoint(0, -200);
            AddChild(PitchRow);

            YawRow = new SCControlRow("SHARED CONTROL/icon_yaw_control.png", "Yaw");
            YawRow.Position = new CCPoint(0, -300);
            AddChild(YawRow);

            ShootingRow = new SCControlRow("SHARED CONTROL/icon_yaw_control.png", "Shooting");
            ShootingRow.Position = new CCPoint(0, -400);
            AddChild(ShootingRow);

            var label = LabelCreator.CreateLabel(GlobalVariables.CurrentPlayer.Name, "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Center);
            // X = -MidX + 100 + (count + 1) * 150, the formula SCControlRow uses for buttons. The
            // host name at count 0 sits at -MidX + 250, above the first button column.
            label.Position = new CCPoint(-VisibleBoundsWorldspace.MidX + 100 + (NameLabelList.Count + 1) * 150, 50);
            AddChild(label);

            NameLabelList.Add(new Tuple<IPAddress, CCLabel>(null, label));

            Schedule(ScheduleRefresh, 0.2f);
        }

        /// <summary>
        /// Rows are created in AddedToScene, so this needs it to have run. With the host and one
        /// client already listed (count 2), the new label lands at -MidX + 550, and each row gains
        /// a matching button.
        /// </summary>
        public void AddPlayer(string name, IPAddress clientIP)
        {
            var label = LabelCreator.CreateLabel(name, "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Center);
            label.Position = new CCPoint(-VisibleBoundsWorldspace.MidX + 100 + (NameLabelList.Count + 1) * 150, 50);
            AddChild(label);

            NameLabelList.Add(new Tuple<IPAddress, CCLabel>(clientIP, label));

            ThrottleRow.AddButton();
            RollRow.AddButton();
            PitchRow.AddButton();
            YawRow.AddButton();
            ShootingRow.AddButton();
        }

        public void RemovePlayer(IPAddress clientIP)
        {
            // Walks backwards and returns on the first match, so only the highest-index entry with
            // that IP is removed. The null check skips the host.
            for(int i = NameLabelList.Count - 1; i >= 0; i--) 
            {
                var item = NameLabelList[i];

                if(item.Item1 != null && item.Item1.Equals(clientIP)) 
                {
                    item.Item2.RemoveFromParent();
                    item.Item2.Dispose();

                    NameLabelList.RemoveAt(i);
                   
                    // Each row removes the same index, keeping labels and buttons aligned. A row
                    // whose selection was in this column falls back to the host column.
                    ThrottleRow.RemoveItem(i);
                    RollRow.RemoveItem(i);
                    PitchRow.RemoveItem(i);
                    YawRow.RemoveItem(i);
                    ShootingRow.RemoveItem(i);

                    // Later labels slide 150 left to close the gap, matching the shift in
                    // SCControlRow.RemoveItem.
                    for(int j = i; j < NameLabelList.Count; j++) 
                    {
                        NameLabelList[j].Item2.PositionX -= 150;
                    }
                    
                    return;
                }
            }
        }

        void ScheduleRefresh(float delta)
        {
            
        }
    }
}
