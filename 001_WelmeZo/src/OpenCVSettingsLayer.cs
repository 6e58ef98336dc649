/*
 * Builds a scrollable settings screen on top of its parent layer: one row per value, each with a
 * left-aligned label and a slider or switch on the right. Every control writes straight back to
 * GlobalVariables or GlobalVariables.CurrentPlayer when the slide or click ends. The layer pauses
 * its parent when it enters the scene and resumes it when closed. Closing goes through
 * HandleBackspaceClick, which first calls Data.Write. Vertical drags move every node in
 * ScrollItemsList together, bounded by the title (FirstItem) and the reset switch (LastItem).
 */
using System;
using System.Collections.Generic;
using CocosSharp;

namespace WelmeZo
{
    public class OpenCVSettingsLayer : CCLayer, IGameLayerInterface
    {
        /// <summary>
        /// Not added to ScrollItemsList, so the exit button stays pinned to the top-left corner
        /// while the rows scroll under it.
        /// </summary>
        Button BackspaceButton;

        SliderControl RollPSlider;
        CCLabel RollPLabel;

        SliderControl RollISlider;
        CCLabel RollILabel;

        SliderControl RollDSlider;
        CCLabel RollDLabel;

        SliderControl RollSaturationSlider;
        CCLabel RollSaturationLabel;

        SliderControl RollTapSlider;
        CCLabel RollTapLabel;

        SliderControl PitchPSlider;
        CCLabel PitchPLabel;

        SliderControl PitchISlider;
        CCLabel PitchILabel;

        SliderControl PitchDSlider;
        CCLabel PitchDLabel;

        SliderControl PitchSaturationSlider;
        CCLabel PitchSaturationLabel;

        SliderControl PitchTapSlider;
        CCLabel PitchTapLabel;

        /// <summary>
        /// Unlike most controls here, this switch writes GlobalVariables.HSVOn rather than a field
        /// of CurrentPlayer.
        /// </summary>
        SwitchButton HSVOnButton;
        CCLabel HSVOnLabel;

        SliderControl HMinSlider;
        CCLabel HMinLabel;

        SliderControl HMaxSlider;
        CCLabel HMaxLabel;

        SliderControl SMinSlider;
        CCLabel SMinLabel;

        SliderControl SMaxSlider;
        CCLabel SMaxLabel;

        SliderControl VMinSlider;
        CCLabel VMinLabel;

        SliderControl VMaxSlider;
        CCLabel VMaxLabel;

        SliderControl AlfaSlider;
        CCLabel AlfaLabel;

        SliderControl Test1Slider;
        CCLabel Test1Label;

        SliderControl Test2Slider;
        CCLabel Test2Label;

        SwitchButton SetPointButton;
        CCLabel SetPointLabel;

        SwitchButton DebugDrawButton;
        CCLabel DebugDrawLabel;

        /// <summary>
        /// Holds the separator lines. It is in ScrollItemsList, so the lines scroll together with
        /// the rows they separate.
        /// </summary>
        private CCDrawNode LinesDrawNode;

        Button ResetButton;
        CCLabel ResetLabel;

        CCLabel DroneSettingsLabel;

        /// <summary>
        /// Every node whose Y position follows a vertical drag. Anything added with AddChild but
        /// left out of this list stays fixed on screen.
        /// </summary>
        List<CCNode> ScrollItemsList;
        /// <summary>
        /// Scroll bounds. FirstItem is the title and LastItem is the reset switch. OnTouchesMoved
        /// checks their Y positions before moving the list.
        /// </summary>
        CCNode FirstItem;
        CCNode LastItem;

        /// <summary>
        /// Vertical distance between rows and between separator lines. Each row centre sits half of
        /// this (38) below its separator.
        /// </summary>
        float LineHeight = 76;

        public OpenCVSettingsLayer() : base()
        {
            // Created here rather than in AddedToScene because AddAssets and AddDroneSettings add
            // to it during AddedToScene.
            ScrollItemsList = new List<CCNode>();
        }

        protected override void AddedToScene()
        {
            // The AddedToScene step is where VisibleBoundsWorldspace and Parent are available, and
            // every position below is computed from those bounds.
            base.AddedToScene();

            // AddAssets must run before AddDroneSettings, because DrawLines draws into
            // LinesDrawNode and would find it null otherwise.
            AddAssets();
            AddButtons();
            AddDroneSettings();

            // Only OnTouchesMoved does anything; it uses the first touch's Y delta to scroll.
            var touchListener = new CCEventListenerTouchAllAtOnce();
            touchListener.OnTouchesBegan = OnTouchesBegan;
            touchListener.OnTouchesMoved = OnTouchesMoved;
            touchListener.OnTouchesEnded = OnTouchesEnded;
            AddEventListener(touchListener);

            // Needs Parent to be set, which holds once the layer has been added to the scene.
            PauseParentLayer();
        }

        public void Reset()
        {
        }

        private void AddAssets()
        {
            LinesDrawNode = new CCDrawNode();
            AddChild(LinesDrawNode);
            ScrollItemsList.Add(LinesDrawNode);
        }

        /// <summary>
        /// Draws lineCount horizontal lines, spaced LineHeight apart and starting at startY going
        /// down, each inset 100 from both screen edges. For example, startY 930 and lineCount 3
        /// give lines at 930, 854 and 778.
        /// </summary>
        private void DrawLines(float startY, int lineCount)
        {
            float startX = VisibleBoundsWorldspace.MinX + 100;
            float endX = VisibleBoundsWorldspace.MaxX - 100;
            float currentY = startY;

            for (int i = 0; i < lineCount; i++)
            {
                LinesDrawNode.DrawLine(new CCPoint(startX, currentY - i * LineHeight), new CCPoint(endX, currentY - i * LineHeight), 0.5f, new CCColor4B(65, 66, 71, 255));
            }
        }

        private void AddButtons()
        {
            // The back control: clicking it saves, resumes the parent and removes this layer.
            BackspaceButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/exit", 1f);
            BackspaceButton.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 45, VisibleBoundsWorldspace.MaxY - 55);
            AddChild(BackspaceButton);
            BackspaceButton.Click_ended += HandleBackspaceClick;
        }

        private void AddDroneSettings()
        {
            // The title is the scroll's top anchor. OnTouchesMoved only lets content move while
            // the title stays above its start height of MaxY - 65.
            DroneSettingsLabel = LabelCreator.CreateLabel("OpenCV Settings", "fonts/Montserrat-SemiBold.ttf", 45, CCTextAlignment.Center);
            DroneSettingsLabel.Position = new CCPoint(VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MaxY - 65);
            AddChild(DroneSettingsLabel);
            ScrollItemsList.Add(DroneSettingsLabel);
            FirstItem = DroneSettingsLabel;


            // Lines start at MaxY - 150, the same value the first row uses below. Each of the 23
            // lines sits 38 above the centre of rows one through twenty-three.
            DrawLines(VisibleBoundsWorldspace.MaxY - 150, 23);

            // Labels are anchored left at startX. Switches are centred at endX, and sliders at
            // MaxX - 375.
            float startX = VisibleBoundsWorldspace.MinX + 100;
            float endX = VisibleBoundsWorldspace.MaxX - 175;
            // The first row is centred half a LineHeight under the first line. With MaxY 1080 that
            // is 1080 - 150 - 38 = 892.
            float currentY = VisibleBoundsWorldspace.MaxY - 150 - LineHeight / 2;

            var IfBumperIsRedLabel = LabelCreator.CreateLabel("Bumper color".ToUpper(), "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Right);
            IfBumperIsRedLabel.AnchorPoint = new CCPoint(0, 0.5f);
            IfBumperIsRedLabel.Position = new CCPoint(startX, currentY);
            AddChild(IfBumperIsRedLabel);
            ScrollItemsList.Add(IfBumperIsRedLabel);

            // Chooses which of the two HSV threshold sets the H, S and V sliders below read and
            // write. When RedBumpers is true they use HMin, SMin and so on; otherwise they use
            // H2Min, S2Min and so on.
            var bumpersSwitch = new SwitchButtonVariableText(GlobalVariables.CurrentPlayer.RedBumpers, "RED", "GREEN");
            bumpersSwitch.Scale = 0.5f;
            bumpersSwitch.Position = new CCPoint(endX, currentY);
            // The sliders read their start values only when they are built. After flipping
            // RedBumpers, the layer saves and closes, so the next opening builds the sliders from
            // the other set instead of showing stale values.
            bumpersSwitch.Click_ended += (sender, e) =>
            {
                GlobalVariables.CurrentPlayer.RedBumpers = !GlobalVariables.CurrentPlayer.RedBumpers;
                HandleBackspaceClick(null, null);
            };
            AddChild(bumpersSwitch);
            ScrollItemsList.Add(bumpersSwitch);

            // Every row below moves down by exactly one LineHeight. In the 1080 example the rows
            // sit at 892, 816, 740 and so on.
            currentY -= LineHeight;

            HSVOnLabel = LabelCreator.CreateLabel("HSV On", "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Right);
            HSVOnLabel.AnchorPoint = new CCPoint(0, 0.5f);
            HSVOnLabel.Position = new CCPoint(startX, currentY);
            AddChild(HSVOnLabel);
            ScrollItemsList.Add(HSVOnLabel);

            HSVOnButton = new SwitchButton(GlobalVariables.HSVOn);
            HSVOnButton.Scale = 0.5f;
            HSVOnButton.Position = new CCPoint(endX, currentY);
            HSVOnButton.Click_ended += (sender, e) =>
            {
                GlobalVariables.HSVOn = !GlobalVariables.HSVOn;
            };
            AddChild(HSVOnButton);
            ScrollItemsList.Add(HSVOnButton);

            currentY -= LineHeight;

            HMinLabel = LabelCreator.CreateLabel("H min", "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Right);
            HMinLabel.AnchorPoint = new CCPoint(0, 0.5f);
            HMinLabel.Position = new CCPoint(startX, currentY);
            AddChild(HMinLabel);
            ScrollItemsList.Add(HMinLabel);

            // The hue slider spans 0–179, while S and V span 0–255. Its start value comes from
            // whichever set RedBumpers selects when the layer is built.
            HMinSlider = new SliderControl(0, 179, GlobalVariables.CurrentPlayer.RedBumpers ? GlobalVariables.CurrentPlayer.HMin : GlobalVariables.CurrentPlayer.H2Min);
            HMinSlider.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 375, currentY);
            // The set is chosen again at slide end, from the current RedBumpers. The value is
            // truncated to int, so 42.9 is stored as 42.
            HMinSlider.SlideEnded += (sender, e) =>
            {
                if (GlobalVariables.CurrentPlayer.RedBumpers)
                    GlobalVariables.CurrentPlayer.HMin = (int)HMinSlider.CurrentRealValue;
                else
                    GlobalVariables.CurrentPlayer.H2Min = (int)HMinSlider.CurrentRealValue;
            };
            AddChild(HMinSlider);
            ScrollItemsList.Add(HMinSlider);

            currentY -= LineHeight;

            HMaxLabel = LabelCreator.CreateLabel("H max", "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Right);
            HMaxLabel.AnchorPoint = new CCPoint(0, 0.5f);
            HMaxLabel.Position = new CCPoint(startX, currentY);
            AddChild(HMaxLabel);
            ScrollItemsList.Add(HMaxLabel);

            // Same pattern as H min: the range is 0–179, and the value is written as an int to
            // HMax or H2Max depending on RedBumpers.
            HMaxSlider = new SliderControl(0, 179, GlobalVariables.CurrentPlayer.RedBumpers ? GlobalVariables.CurrentPlayer.HMax : GlobalVariables.CurrentPlayer.H2Max);
            HMaxSlider.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 375, currentY);
            HMaxSlider.SlideEnded += (sender, e) =>
            {
                if (GlobalVariables.CurrentPlayer.RedBumpers)
                    GlobalVariables.CurrentPlayer.HMax = (int)HMaxSlider.CurrentRealValue;
                else
                    GlobalVariables.CurrentPlayer.H2Max = (int)HMaxSlider.CurrentRealValue;
            };
            AddChild(HMaxSlider);
            ScrollItemsList.Add(HMaxSlider);

            currentY -= LineHeight;

            SMinLabel = LabelCreator.CreateLabel("S min", "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Right);
            SMinLabel.AnchorPoint = new CCPoint(0, 0.5f);
            SMinLabel.Position = new CCPoint(startX, currentY);
            AddChild(SMinLabel);
            ScrollItemsList.Add(SMinLabel);

            // Saturation uses the wider 0–255 range. The int cast truncates toward zero.
            SMinSlider = new SliderControl(0, 255, GlobalVariables.CurrentPlayer.RedBumpers ? GlobalVariables.CurrentPlayer.SMin : GlobalVariables.CurrentPlayer.S2Min);
            SMinSlider.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 375, currentY);
            SMinSlider.SlideEnded += (sender, e) =>
            {
                if (GlobalVariables.CurrentPlayer.RedBumpers)
                    GlobalVariables.CurrentPlayer.SMin = (int)SMinSlider.CurrentRealValue;
                else
                    GlobalVariables.CurrentPlayer.S2Min = (int)SMinSlider.CurrentRealValue;
            };
            AddChild(SMinSlider);
            ScrollItemsList.Add(SMinSlider);

            currentY -= LineHeight;

            SMaxLabel = LabelCreator.CreateLabel("S max", "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Right);
            SMaxLabel.AnchorPoint = new CCPoint(0, 0.5f);
            SMaxLabel.Position = new CCPoint(startX, currentY);
            AddChild(SMaxLabel);
            ScrollItemsList.Add(SMaxLabel);

            // Writes SMax or S2Max, following the same bumper selection as the other threshold
            // sliders.
            SMaxSlider = new SliderControl(0, 255, GlobalVariables.CurrentPlayer.RedBumpers ? GlobalVariables.CurrentPlayer.SMax : GlobalVariables.CurrentPlayer.S2Max);
            SMaxSlider.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 375, currentY);
            SMaxSlider.SlideEnded += (sender, e) =>
            {
                if (GlobalVariables.CurrentPlayer.RedBumpers)
                    GlobalVariables.CurrentPlayer.SMax = (int)SMaxSlider.CurrentRealValue;
                else
                    GlobalVariables.CurrentPlayer.S2Max = (int)SMaxSlider.CurrentRealValue;
            };
            AddChild(SMaxSlider);
            ScrollItemsList.Add(SMaxSlider);

            currentY -= LineHeight;

            VMinLabel = LabelCreator.CreateLabel("V min", "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Right);
            VMinLabel.AnchorPoint = new CCPoint(0, 0.5f);
            VMinLabel.Position = new CCPoint(startX, currentY);
            AddChild(VMinLabel);
            ScrollItemsList.Add(VMinLabel);

            // Value minimum on 0–255, routed to VMin or V2Min by RedBumpers.
            VMinSlider = new SliderControl(0, 255, GlobalVariables.CurrentPlayer.RedBumpers ? GlobalVariables.CurrentPlayer.VMin : GlobalVariables.CurrentPlayer.V2Min);
            VMinSlider.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 375, currentY);
            VMinSlider.SlideEnded += (sender, e) =>
            {
                if (GlobalVariables.CurrentPlayer.RedBumpers)
                    GlobalVariables.CurrentPlayer.VMin = (int)VMinSlider.CurrentRealValue;
                else
                    GlobalVariables.CurrentPlayer.V2Min = (int)VMinSlider.CurrentRealValue;
            };
            AddChild(VMinSlider);
            ScrollItemsList.Add(VMinSlider);

            currentY -= LineHeight;

            VMaxLabel = LabelCreator.CreateLabel("V max", "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Right);
            VMaxLabel.AnchorPoint = new CCPoint(0, 0.5f);
            VMaxLabel.Position = new CCPoint(startX, currentY);
            AddChild(VMaxLabel);
            ScrollItemsList.Add(VMaxLabel);

            // Last of the six threshold sliders. It writes VMax or V2Max.
            VMaxSlider = new SliderControl(0, 255, GlobalVariables.CurrentPlayer.RedBumpers ? GlobalVariables.CurrentPlayer.VMax : GlobalVariables.CurrentPlayer.V2Max);
            VMaxSlider.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 375, currentY);
            VMaxSlider.SlideEnded += (sender, e) =>
            {
                if (GlobalVariables.CurrentPlayer.RedBumpers)
                    GlobalVariables.CurrentPlayer.VMax = (int)VMaxSlider.CurrentRealValue;
                else
                    GlobalVariables.CurrentPlayer.V2Max = (int)VMaxSlider.CurrentRealValue;
            };
            AddChild(VMaxSlider);
            ScrollItemsList.Add(VMaxSlider);

            currentY -= LineHeight;

            RollPLabel = LabelCreator.CreateLabel("Roll P", "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Right);
            RollPLabel.AnchorPoint = new CCPoint(0, 0.5f);
            RollPLabel.Position = new CCPoint(startX, currentY);
            AddChild(RollPLabel);
            ScrollItemsList.Add(RollPLabel);


            // From here on, values are player settings with no red/green split. RollP keeps the
            // slider's fractional value, unlike the int-cast threshold fields above.
            RollPSlider = new SliderControl(0, 40, GlobalVariables.CurrentPlayer.RollP);
            RollPSlider.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 375, currentY);
            RollPSlider.SlideEnded += (sender, e) =>
            {
                GlobalVariables.CurrentPlayer.RollP = RollPSlider.CurrentRealValue;
            };
            AddChild(RollPSlider);
            ScrollItemsList.Add(RollPSlider);

            currentY -= LineHeight;

            RollILabel = LabelCreator.CreateLabel("Roll I", "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Right);
            RollILabel.AnchorPoint = new CCPoint(0, 0.5f);
            RollILabel.Position = new CCPoint(startX, currentY);
            AddChild(RollILabel);
            ScrollItemsList.Add(RollILabel);

            // The upper end is only 0.5, so this slider moves in fine steps compared with the
            // neighbouring P and D sliders.
            RollISlider = new SliderControl(0, 0.5f, GlobalVariables.CurrentPlayer.RollI);
            RollISlider.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 375, currentY);
            RollISlider.SlideEnded += (sender, e) =>
            {
                GlobalVariables.CurrentPlayer.RollI = RollISlider.CurrentRealValue;
            };
            AddChild(RollISlider);
            ScrollItemsList.Add(RollISlider);

            currentY -= LineHeight;

            RollDLabel = LabelCreator.CreateLabel("Roll D", "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Right);
            RollDLabel.AnchorPoint = new CCPoint(0, 0.5f);
            RollDLabel.Position = new CCPoint(startX, currentY);
            AddChild(RollDLabel);
            ScrollItemsList.Add(RollDLabel);

            // Range 0–1000. The reset default of 300 falls inside it.
            RollDSlider = new SliderControl(0, 1000, GlobalVariables.CurrentPlayer.RollD);
            RollDSlider.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 375, currentY);
            RollDSlider.SlideEnded += (sender, e) =>
            {
                GlobalVariables.CurrentPlayer.RollD = RollDSlider.CurrentRealValue;
            };
            AddChild(RollDSlider);
            ScrollItemsList.Add(RollDSlider);

            currentY -= LineHeight;


            RollSaturationLabel = LabelCreator.CreateLabel("Roll Saturation", "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Right);
            RollSaturationLabel.AnchorPoint = new CCPoint(0, 0.5f);
            RollSaturationLabel.Position = new CCPoint(startX, currentY);
            AddChild(RollSaturationLabel);
            ScrollItemsList.Add(RollSaturationLabel);

            // The upper bound of 127 equals the value ResetValues restores.
            RollSaturationSlider = new SliderControl(0, 127, GlobalVariables.CurrentPlayer.RollSaturation);
            RollSaturationSlider.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 375, currentY);
            RollSaturationSlider.SlideEnded += (sender, e) =>
            {
                GlobalVariables.CurrentPlayer.RollSaturation = RollSaturationSlider.CurrentRealValue;
            };
            AddChild(RollSaturationSlider);
            ScrollItemsList.Add(RollSaturationSlider);

            currentY -= LineHeight;

            RollTapLabel = LabelCreator.CreateLabel("Roll Tap", "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Right);
            RollTapLabel.AnchorPoint = new CCPoint(0, 0.5f);
            RollTapLabel.Position = new CCPoint(startX, currentY);
            AddChild(RollTapLabel);
            ScrollItemsList.Add(RollTapLabel);

            // Stored as an int, so a slide ending at 2.7 saves 2.
            RollTapSlider = new SliderControl(0, 10, GlobalVariables.CurrentPlayer.RollTap);
            RollTapSlider.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 375, currentY);
            RollTapSlider.SlideEnded += (sender, e) =>
            {
                GlobalVariables.CurrentPlayer.RollTap = (int)RollTapSlider.CurrentRealValue;
            };
            AddChild(RollTapSlider);
            ScrollItemsList.Add(RollTapSlider);

            currentY -= LineHeight;

            PitchPLabel = LabelCreator.CreateLabel("Pitch P", "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Right);
            PitchPLabel.AnchorPoint = new CCPoint(0, 0.5f);
            PitchPLabel.Position = new CCPoint(startX, currentY);
            AddChild(PitchPLabel);
            ScrollItemsList.Add(PitchPLabel);

            // The pitch P range is 0–20, half of roll's 0–40. ResetValues sets 5 here against 12.8
            // for roll.
            PitchPSlider = new SliderControl(0, 20, GlobalVariables.CurrentPlayer.PitchP);
            PitchPSlider.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 375, currentY);
            PitchPSlider.SlideEnded += (sender, e) =>
            {
                GlobalVariables.CurrentPlayer.PitchP = PitchPSlider.CurrentRealValue;
            };
            AddChild(PitchPSlider);
            ScrollItemsList.Add(PitchPSlider);

            currentY -= LineHeight;

            PitchILabel = LabelCreator.CreateLabel("Pitch I", "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Right);
            PitchILabel.AnchorPoint = new CCPoint(0, 0.5f);
            PitchILabel.Position = new CCPoint(startX, currentY);
            AddChild(PitchILabel);
            ScrollItemsList.Add(PitchILabel);

            // Same 0–0.5 range as roll I. The reset default is 0.05.
            PitchISlider = new SliderControl(0, 0.5f, GlobalVariables.CurrentPlayer.PitchI);
            PitchISlider.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 375, currentY);
            PitchISlider.SlideEnded += (sender, e) =>
            {
                GlobalVariables.CurrentPlayer.PitchI = PitchISlider.CurrentRealValue;
            };
            AddChild(PitchISlider);
            ScrollItemsList.Add(PitchISlider);

            currentY -= LineHeight;

            PitchDLabel = LabelCreator.CreateLabel("Pitch D", "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Right);
            PitchDLabel.AnchorPoint = new CCPoint(0, 0.5f);
            PitchDLabel.Position = new CCPoint(startX, currentY);
            AddChild(PitchDLabel);
            ScrollItemsList.Add(PitchDLabel);

            // Range 0–500, against roll's 0–1000. The reset default is 200.
            PitchDSlider = new SliderControl(0, 500, GlobalVariables.CurrentPlayer.PitchD);
            PitchDSlider.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 375, currentY);
            PitchDSlider.SlideEnded += (sender, e) =>
            {
                GlobalVariables.CurrentPlayer.PitchD = PitchDSlider.CurrentRealValue;
            };
            AddChild(PitchDSlider);
            ScrollItemsList.Add(PitchDSlider);

            currentY -= LineHeight;


            PitchSaturationLabel = LabelCreator.CreateLabel("Pitch Saturation", "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Right);
            PitchSaturationLabel.AnchorPoint = new CCPoint(0, 0.5f);
            PitchSaturationLabel.Position = new CCPoint(startX, currentY);
            AddChild(PitchSaturationLabel);
            ScrollItemsList.Add(PitchSaturationLabel);

            // Mirrors roll saturation: range 0–127, stored as float.
            PitchSaturationSlider = new SliderControl(0, 127, GlobalVariables.CurrentPlayer.PitchSaturation);
            PitchSaturationSlider.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 375, currentY);
            PitchSaturationSlider.SlideEnded += (sender, e) =>
            {
                GlobalVariables.CurrentPlayer.PitchSaturation = PitchSaturationSlider.CurrentRealValue;
            };
            AddChild(PitchSaturationSlider);
            ScrollItemsList.Add(PitchSaturationSlider);

            currentY -= LineHeight;

            PitchTapLabel = LabelCreator.CreateLabel("Pitch Tap", "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Right);
            PitchTapLabel.AnchorPoint = new CCPoint(0, 0.5f);
            PitchTapLabel.Position = new CCPoint(startX, currentY);
            AddChild(PitchTapLabel);
            ScrollItemsList.Add(PitchTapLabel);

            // Truncated to int like RollTap. The reset default is 4.
            PitchTapSlider = new SliderControl(0, 10, GlobalVariables.CurrentPlayer.PitchTap);
            PitchTapSlider.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 375, currentY);
            PitchTapSlider.SlideEnded += (sender, e) =>
            {
                GlobalVariables.CurrentPlayer.PitchTap = (int)PitchTapSlider.CurrentRealValue;
            };
            AddChild(PitchTapSlider);
            ScrollItemsList.Add(PitchTapSlider);

            currentY -= LineHeight;

            DebugDrawLabel = LabelCreator.CreateLabel("Debug draw", "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Right);
            DebugDrawLabel.AnchorPoint = new CCPoint(0, 0.5f);
            DebugDrawLabel.Position = new CCPoint(startX, currentY);
            AddChild(DebugDrawLabel);
            ScrollItemsList.Add(DebugDrawLabel);

            // The switch starts from the player's stored flag, and each click inverts that flag
            // rather than reading the switch's own state.
            DebugDrawButton = new SwitchButton(GlobalVariables.CurrentPlayer.EnableDebugDraw);
            DebugDrawButton.Scale = 0.5f;
            DebugDrawButton.Position = new CCPoint(endX, currentY);
            DebugDrawButton.Click_ended += (sender, e) =>
            {
                GlobalVariables.CurrentPlayer.EnableDebugDraw = !GlobalVariables.CurrentPlayer.EnableDebugDraw;
            };
            AddChild(DebugDrawButton);
            ScrollItemsList.Add(DebugDrawButton);

            currentY -= LineHeight;

            AlfaLabel = LabelCreator.CreateLabel("Alfa", "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Right);
            AlfaLabel.AnchorPoint = new CCPoint(0, 0.5f);
            AlfaLabel.Position = new CCPoint(startX, currentY);
            AddChild(AlfaLabel);
            ScrollItemsList.Add(AlfaLabel);

            // Range 0–1, stored as float. ResetValues leaves it untouched.
            AlfaSlider = new SliderControl(0, 1, GlobalVariables.CurrentPlayer.Alfa);
            AlfaSlider.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 375, currentY);
            AlfaSlider.SlideEnded += (sender, e) =>
            {
                GlobalVariables.CurrentPlayer.Alfa = AlfaSlider.CurrentRealValue;
            };
            AddChild(AlfaSlider);
            ScrollItemsList.Add(AlfaSlider);

            currentY -= LineHeight;

            Test1Label = LabelCreator.CreateLabel("Test1", "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Right);
            Test1Label.AnchorPoint = new CCPoint(0, 0.5f);
            Test1Label.Position = new CCPoint(startX, currentY);
            AddChild(Test1Label);
            ScrollItemsList.Add(Test1Label);

            // Range 0–2. Like Alfa, it is not touched by ResetValues.
            Test1Slider = new SliderControl(0, 2, GlobalVariables.CurrentPlayer.Test1);
            Test1Slider.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 375, currentY);
            Test1Slider.SlideEnded += (sender, e) =>
            {
                GlobalVariables.CurrentPlayer.Test1 = Test1Slider.CurrentRealValue;
            };
            AddChild(Test1Slider);
            ScrollItemsList.Add(Test1Slider);

            currentY -= LineHeight;

            Test2Label = LabelCreator.CreateLabel("Test2", "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Right);
            Test2Label.AnchorPoint = new CCPoint(0, 0.5f);
            Test2Label.Position = new CCPoint(startX, currentY);
            AddChild(Test2Label);
            ScrollItemsList.Add(Test2Label);

            // Range 0–10, stored unrounded. It is also not touched by ResetValues.
            Test2Slider = new SliderControl(0, 10, GlobalVariables.CurrentPlayer.Test2);
            Test2Slider.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 375, currentY);
            Test2Slider.SlideEnded += (sender, e) =>
            {
                GlobalVariables.CurrentPlayer.Test2 = Test2Slider.CurrentRealValue;
            };
            AddChild(Test2Slider);
            ScrollItemsList.Add(Test2Slider);

            currentY -= LineHeight;

            SetPointLabel = LabelCreator.CreateLabel("SetPoint On", "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Right);
            SetPointLabel.AnchorPoint = new CCPoint(0, 0.5f);
            SetPointLabel.Position = new CCPoint(startX, currentY);
            AddChild(SetPointLabel);
            ScrollItemsList.Add(SetPointLabel);

            // Bound to the global EnableSetPoint rather than a player field. It is not reset by
            // ResetValues.
            SetPointButton = new SwitchButton(GlobalVariables.EnableSetPoint);
            SetPointButton.Scale = 0.5f;
            SetPointButton.Position = new CCPoint(endX, currentY);
            SetPointButton.Click_ended += (sender, e) =>
            {
                GlobalVariables.EnableSetPoint = !GlobalVariables.EnableSetPoint;
            };
            AddChild(SetPointButton);
            ScrollItemsList.Add(SetPointButton);

            currentY -= LineHeight;            
            
            ResetLabel = LabelCreator.CreateLabel("Reset to defaults", "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Right);
            ResetLabel.AnchorPoint = new CCPoint(0, 0.5f);
            ResetLabel.Position = new CCPoint(startX, currentY);
            AddChild(ResetLabel);
            ScrollItemsList.Add(ResetLabel);

            // Built as a switch but used as a button: each click runs ResetValues, whatever state
            // the switch shows.
            ResetButton = new SwitchButton(true);
            ResetButton.Scale = 0.5f;
            ResetButton.Position = new CCPoint(endX, currentY);
            ResetButton.Click_ended += (sender, e) =>
            {
                ResetValues();
            };
            AddChild(ResetButton);
            ScrollItemsList.Add(ResetButton);
            // Being the bottom row, this switch is the lower scroll anchor. In the 1080 example it
            // starts at 892 - 23 × 76 = -856.
            LastItem = ResetButton;
        }


        /// <summary>
        /// The single exit path, used by the back button, the bumper switch and ResetValues.
        /// </summary>
        private void HandleBackspaceClick(object sender, EventArgs e)
        {
            // Runs first, so any value changed by a slider or switch is handed to Data.Write
            // before the layer goes away.
            Data.Write();
            // Must come before RemoveFromParent, because ResumeParentLayer reaches the parent
            // through Parent, which belongs to this layer only while it is attached.
            ResumeParentLayer();
            RemoveFromParent(true);
            // Called last, once the layer is already out of the tree. Nothing may use this
            // instance after this point.
            Dispose();
        }

        public void PopIn()
        {
        }


        public void PopOut()
        {
        }

        public void PopOutAll()
        {
        }

        /// <summary>
        /// PopOut has an empty body here, so the only effect is adding new_layer to the scene held
        /// in GlobalVariables; this layer stays attached.
        /// </summary>
        private void ReplaceLayer(CCLayer new_layer)
        {
            PopOut();
            GlobalVariables.ControlCocosSharpScene.AddChild(new_layer);
        }

        private void OnTouchesBegan(List<CCTouch> touches, CCEvent touchEvent)
        {
            var touchCount = touches.Count;
        }

        private void OnTouchesMoved(List<CCTouch> touches, CCEvent touchEvent)
        {

            // Only the first touch counts, so a multi-finger drag scrolls by that one finger's
            // movement.
            float deltaY = touches[0].Delta.Y;
            // True only while the title would stay strictly above its start height of MaxY - 65.
            // At the start (title at 1015 with MaxY 1080), a drag of -30 gives 985, which is
            // false.
            bool canGoUp = FirstItem.PositionY + deltaY > VisibleBoundsWorldspace.MaxY - 65;
            // True only while the reset switch would stay below MinY + 120. With MinY 0 and the
            // switch at -856, a drag of +30 gives -826, which is true.
            bool canGoDown = LastItem.PositionY + deltaY < VisibleBoundsWorldspace.MinY + 120;
            // Both bounds must hold or the whole drag step is dropped. From the start, upward
            // drags move content until the reset switch nears 120, and downward drags move it back
            // until the title returns near its start height.
            if (canGoUp && canGoDown)
                foreach (var item in ScrollItemsList)
                    item.PositionY += deltaY;

        }

        private void OnTouchesEnded(List<CCTouch> touches, CCEvent touchEvent)
        {

        }

        /// <summary>
        /// Stops the parent's scheduled updates and its listeners, so the screen underneath does
        /// not react while this layer is open. The true argument asks for the pause to cover the
        /// parent's descendants as well.
        /// </summary>
        private void PauseParentLayer()
        {
            Parent.Pause();
            Parent.PauseListeners(true);
        }

        private void ResumeParentLayer()
        {
            // Undoes PauseParentLayer with the same recursive flag.
            Parent.Resume();
            Parent.ResumeListeners(true);
        }

        /// <summary>
        /// Restores fixed roll and pitch values, both threshold sets from the player's default
        /// fields, and debug drawing. Alfa, Test1, Test2, HSVOn, EnableSetPoint and the bumper
        /// choice keep their current values.
        /// </summary>
        private void ResetValues()
        {
            GlobalVariables.CurrentPlayer.RollP = 12.8f;
            GlobalVariables.CurrentPlayer.RollI = 0.01f;
            GlobalVariables.CurrentPlayer.RollD = 300;
            GlobalVariables.CurrentPlayer.RollSaturation = 127;
            GlobalVariables.CurrentPlayer.RollTap = 2;
            GlobalVariables.CurrentPlayer.PitchP = 5;
            GlobalVariables.CurrentPlayer.PitchI = 0.05f;
            GlobalVariables.CurrentPlayer.PitchD = 200;
            GlobalVariables.CurrentPlayer.PitchSaturation = 127;
            GlobalVariables.CurrentPlayer.PitchTap = 4;

            // Both threshold sets are restored whatever RedBumpers is. The red-side fields take
            // the DefaultRed values, and the second set takes the DefaultGreen values.
            GlobalVariables.CurrentPlayer.HMin = GlobalVariables.CurrentPlayer.DefaultRedMinH;
            GlobalVariables.CurrentPlayer.HMax = GlobalVariables.CurrentPlayer.DefaultRedMaxH;
            GlobalVariables.CurrentPlayer.SMin = GlobalVariables.CurrentPlayer.DefaultRedMinS;
            GlobalVariables.CurrentPlayer.SMax = GlobalVariables.CurrentPlayer.DefaultRedMaxS;
            GlobalVariables.CurrentPlayer.VMin = GlobalVariables.CurrentPlayer.DefaultRedMinV;
            GlobalVariables.CurrentPlayer.VMax = GlobalVariables.CurrentPlayer.DefaultRedMaxV;

            GlobalVariables.CurrentPlayer.H2Min = GlobalVariables.CurrentPlayer.DefaultGreenMinH;
            GlobalVariables.CurrentPlayer.H2Max = GlobalVariables.CurrentPlayer.DefaultGreenMaxH;
            GlobalVariables.CurrentPlayer.S2Min = GlobalVariables.CurrentPlayer.DefaultGreenMinS;
            GlobalVariables.CurrentPlayer.S2Max = GlobalVariables.CurrentPlayer.DefaultGreenMaxS;
            GlobalVariables.CurrentPlayer.V2Min = GlobalVariables.CurrentPlayer.DefaultGreenMinV;
            GlobalVariables.CurrentPlayer.V2Max = GlobalVariables.CurrentPlayer.DefaultGreenMaxV;

            // Debug drawing is forced off rather than toggled.
            GlobalVariables.CurrentPlayer.EnableDebugDraw = false;

            // The sliders on screen still show the old values, so closing here saves the defaults
            // and means the next opening builds the controls from them.
            HandleBackspaceClick(this, new EventArgs());
        }
    }
}
