/*
 * Runs an endless side-scrolling shooter layer: the player's drone takes off from a base, the
 * background and ground objects scroll left, and enemy drones, ground bases and formations spawn
 * at random beyond the right edge. The constructor preloads textures, and attaching the layer to a
 * scene builds the HUD, the buttons and an intro table whose OK button unlocks take-off. The
 * take-off click starts a poll that waits for the drone's take-off actions to end, then schedules
 * repeating loops for scrolling, hit testing, cleanup, spawning and base range checks, plus a
 * 60-second level timer. The lists of bases, enemy drones, enemy shots and wrecks are shared with
 * the spawned objects, and the loops that remove entries walk these lists from the end. Levels
 * advance up to seven, each one faster, and the drone's death stops all loops and brings up a
 * score table two seconds later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{
    /// <summary>
    /// As a CCLayer it owns every sprite, button and spawned object as a child; its
    /// IGameLayerInterface methods are empty, so a PopOut sent to this layer does nothing.
    /// </summary>
    public class EndlessGame : CCLayer, IGameLayerInterface
    {
        #region Background

        /// <summary>
        /// Three copies of the current level's background placed side by side;
        /// ScheduleBackgroundMove recycles them into an endless strip.
        /// </summary>
        CCSprite[] BackgroundSpriteArray;

        #endregion

        #region Buttons

        /// <summary>
        /// Exit button, rotated 90 degrees like the rest of the HUD; its click replaces this layer
        /// with ChooseControlEndlessGameLayer.
        /// </summary>
        FancyButton BackspaceButton;
        /// <summary>
        /// Disabled while the intro table is shown; its click starts the take-off and, through
        /// ScheduleMovementCheck, the game loops.
        /// </summary>
        AutoStartButton AutoTakeOffButton;
        /// <summary>
        /// Its BottomButton and TopButton become ShootButton and HeavyShootButton; the container is
        /// only added to the layer when EndlessDroneControl is off.
        /// </summary>
        ActionButton ActionButton;
        /// <summary>
        /// ScheduleMovementCheck and StartNextLevel enable both fire buttons; DestroyDrone, Reset
        /// and the level transition disable them again.
        /// </summary>
        FireButton ShootButton;
        FireButton HeavyShootButton;

        #endregion

        #region Base and drone

        /// <summary>
        /// Sprite je sprite spodnej bazy, z ktorej sa pohybuje dron.
        /// </summary>
        CCSprite DroneBaseSprite;
        /// <summary>
        /// HealthBar je zdravotny bar hracej lode.
        /// </summary>
        HealthBar DroneHealthBar;
        /// <summary>
        /// Drone je hracia lod.
        /// </summary>
        protected PlayerDrone Drone;

        /// <summary>
        /// Refreshed from Drone.DroneScore on each 0.1 s ScheduleShootHit tick, so it can trail the
        /// score by up to one tick.
        /// </summary>
        CCLabel ScoreLabel;
        
        #endregion

        #region LevelTransitionObjects

        /// <summary>
        /// Semi-transparent black overlay, alpha 150 of 255, dimming the game behind the intro
        /// table until OKButtonClickEnded removes it.
        /// </summary>
        CCDrawNode BackgroundDrawNode;

        /// <summary>
        /// Intro table shown at the center before the first take-off, together with OKButton.
        /// </summary>
        CCSprite AboutTableSprite;
        Button OKButton;

        #endregion

        #region Variables

        /// <summary>
        /// Float obsahujúci veľkosť spodnej bazy, z ktorej sa pohybuje hracia loď.
        /// </summary>
        float BaseScale = 0.4f;
        /// <summary>
        /// Float obsahujúci veľkosť hracieho dronu.
        /// </summary>
        float DroneScale = 0.48f;
        /// <summary>
        /// Take-off point, MinX + 200 and MidY, stored by AddAssets; Reset and StartNextLevel
        /// return the base and the drone to it.
        /// </summary>
        float OriginX;
        float OriginY;
        /// <summary>
        /// Rychlost hry v pixeloch za sekundu.
        /// </summary>
        public float PixelMoveSpeed = 80f;
        /// <summary>
        /// Int obsahujuci cislo momentalneho levelu.
        /// </summary>
        int CurrentLevel = 1;
        /// <summary>
        /// Int obsahujuci maximalny pocet levelov.
        /// </summary>
        const int MaxLevel = 7;
        /// <summary>
        /// Rnd obsahuje instaciu randomu na generovanie nahodnych objektov - dronu a bazy.
        /// </summary>
        System.Random Rnd;

        /// <summary>
        /// Dlzka jedneho levelu v sekundach.
        /// </summary>
        const float LevelDuration = 60f;

        #endregion

        #region Objects and Lists

        /// <summary>
        /// Lista obsahujúca enumy rozdielnych typov dronov.
        /// </summary>
        Array DroneTypesArray;
        /// <summary>
        /// Lista obsahujúca enumy rozdielnych typov zemných báz.
        /// </summary>
        Array BaseTypesArray;
        /// <summary>
        /// Lista obsahujúca enumy rozdielnych typov formacií dronov.
        /// </summary>
        Array FormationTypesArray;
        /// <summary>
        /// Lista obsahujúci všetky pozemné základne.
        /// </summary>
        List<GroundBase> GroundBasesList;

        /// <summary>
        /// Lista obsahujúci všetky nepriateľské drony.
        /// </summary>
        protected List<EnemyDrone> EnemyDronesList;
        /// <summary>
        /// Lista obsahujúci všetky nepriateľské strely.
        /// </summary>
        protected List<Shot> EnemyShotsList;
        /// <summary>
        /// Lista obsahujúci všetky nepriateľské mŕtve lode.
        /// </summary>
        protected List<CCSprite> DeadEnemyObjectsList;

        /// <summary>
        /// Tabulka s celkovym score po ukonceni levelu.
        /// </summary>
        PhantoreaScoreTable EndLevelScoreTable;

        #endregion

        #region Textures

        /// <summary>
        /// Lista obsahujúci vsetky explosion textures.
        /// </summary>
        List<CCTexture2D> ExplosionTexturesList = new List<CCTexture2D>();
        /// <summary>
        /// Lisat obsahujúci textury na exploziu pre zasahy strelmi.
        /// </summary>
        List<CCTexture2D> ShotExplosionList = new List<CCTexture2D>();

        #endregion

        /// <summary>
        /// Konštruktor iniciuje EndlessGame scénu.
        /// </summary>
        public EndlessGame()
        {
            // Three tiles are what the wrap in ScheduleBackgroundMove expects, since it moves a
            // tile forward by exactly three widths.
            BackgroundSpriteArray = new CCSprite[3];
            // One generator drives every random choice: spawn rolls, heights, base, drone and
            // formation types, and movement style.
            Rnd = new System.Random();

            // The same list instances are handed to spawned bases, enemies and formations, so
            // Reset and RemoveAllObjects clear them rather than replacing them.
            GroundBasesList = new List<GroundBase>();
            EnemyDronesList = new List<EnemyDrone>();
            EnemyShotsList = new List<Shot>();
            DeadEnemyObjectsList = new List<CCSprite>();

            // Enum value arrays let the spawners pick a type by index with Rnd.Next(array.Length).
            DroneTypesArray = Enum.GetValues(typeof(DroneTypes));
            BaseTypesArray = Enum.GetValues(typeof(BaseTypes));
            FormationTypesArray = Enum.GetValues(typeof(FormationTypes));

            // Textures are loaded at construction, before the layer is attached, so AddAssets and
            // the explosions can use them.
            PreloadTextures();
        }

        /// <summary>
        /// Overridnuty callback, ktory sa vola pri prechode scény.
        /// </summary>
        protected override void AddedToScene()
        {
            base.AddedToScene();

            // AddAboutTable disables AutoTakeOffButton, so it has to run after AddButtons has
            // created that button.
            AddAssets();
            AddButtons();
            AddAboutTable();
            
            if (GlobalVariables.AudioEngine.MusicOn)
            {
                GlobalVariables.AudioEngine.PlayBackgroundMusic("Decisions.mp3");
            }

            // In drone-control mode the tutorial window is added 0.01 s later at the highest
            // z-order, so it lies above everything, including the intro table.
            if (GlobalVariables.EndlessDroneControl)
            {
                ScheduleOnce(delegate (float delta)
                {
                    TutorialScene[] scenes = { new PhantoreaDroneControlScene() };
                    AddChild(new TutorialWindow(scenes),Int32.MaxValue);
                }, 0.01f);
            }

            AppAnalytics.SetScreenName("PhantoreaQuest", "PhantoreaQuestClass");
        }

        /// <summary>
        /// Metoda slúži na vytvorenie tlačidiel.
        /// </summary>
        protected void AddButtons()
        {
            BackspaceButton = FancyButton.FancyButtonFactory(FancyButtonType.Circle, FancyButtonVisual.Icon, "images/APKA DATA/BUTTON ICONS/exit", 1f);
            // Placed 55 px in from the top-right corner, at z-order 2000, above the intro overlay.
            BackspaceButton.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 55, VisibleBoundsWorldspace.MaxY - 55);
            BackspaceButton.Click_ended += HandleBackspaceClick;
            BackspaceButton.Rotation = 90;
            AddChild(BackspaceButton, 2000);

            // Sits at x = 72 on the vertical middle, next to the base; the take-off click slides
            // it 200 px to the left.
            AutoTakeOffButton = Button.GetAutoStartButton(VisibleBoundsWorldspace, true);
            AutoTakeOffButton.Rotation = 90;
            AutoTakeOffButton.Click_ended += HandleAutoTakeOffClick;
            AddChild(AutoTakeOffButton, 5);
            AutoTakeOffButton.Position = new CCPoint(72, VisibleBoundsWorldspace.MidY);

            ActionButton = new ActionButton(false, "ACTION BUTTON/1 BLACK");
            ShootButton = ActionButton.BottomButton;
            ShootButton.Cooldown = 0.15f;
            ShootButton.Click_ended += HandleShootClick;
            ShootButton.Disable();
            ShootButton.ChangeLogoSprite("images/APKA DATA/BUTTON ICONS/icon_weapon.png", 2);
            ShootButton.SetSound("CannonLight");
            HeavyShootButton = ActionButton.TopButton;
            HeavyShootButton.Cooldown = 1.0f;
            HeavyShootButton.Click_ended += HandleHeavyShootClick;
            HeavyShootButton.Disable();
            HeavyShootButton.ChangeLogoSprite("images/APKA DATA/BUTTON ICONS/icon_rocket.png", 2);
            HeavyShootButton.SetSound("CannonHeavy");

            // Without drone control the player fires by hand, so the action button is placed on
            // the bottom edge 295 px left of center; in drone-control mode it is never added and
            // the drone fires by itself after take-off.
            if (!GlobalVariables.EndlessDroneControl)
            {
                AddChild(ActionButton, 20);
                ActionButton.Rotation = 90;
                ActionButton.Scale = 0.75f;
                ShootButton.Scale = 1.0f;
                HeavyShootButton.Scale = 1.0f;
                ActionButton.Position = new CCPoint(VisibleBoundsWorldspace.MidX - 295, VisibleBoundsWorldspace.MinY);
            }
            
        }

        /// <summary>
        /// Metoda slúži na vytvorenie všetkých hlavných objektov - hráčskej lode a doních súvisejucich objektov.
        /// </summary>
        protected void AddAssets()
        {
            // Tile i sits at MidX plus i widths; for example, with a width of 1136 and MidX 568
            // the tiles start at 568, 1704 and 2840.
            for (int i = 0; i < BackgroundSpriteArray.Length; i++)
            {
                BackgroundSpriteArray[i] = new CCSprite("Background/pozadie" + CurrentLevel + ".jpg");
                // On 16:10 screens the tiles are scaled by 1.11; positions use ScaledContentSize,
                // so the spacing follows the scale.
                if (GlobalVariables.ScreenResolution == Resolution.Res16x10)
                {
                    BackgroundSpriteArray[i].Scale = 1.11f;
                }
                BackgroundSpriteArray[i].Position = new CCPoint(VisibleBoundsWorldspace.MidX + BackgroundSpriteArray[i].ScaledContentSize.Width * i, VisibleBoundsWorldspace.MidY);
                AddChild(BackgroundSpriteArray[i], 0);
            }

            // Base and drone both start at this point, 200 px from the left edge on the vertical
            // middle.
            float x = VisibleBoundsWorldspace.MinX + 200;
            float y = VisibleBoundsWorldspace.MidY;

            OriginX = x;
            OriginY = y;

            DroneBaseSprite = new CCSprite("images/ld/TopBase.png");
            DroneBaseSprite.Position = new CCPoint(x, y);
            DroneBaseSprite.Scale = BaseScale;
            AddChild(DroneBaseSprite, 5);

            DroneHealthBar = new HealthBar(100);
            // Health bar and score label share x = MaxX - 50 and are rotated 90 degrees; the label
            // sits 170 px below the bar.
            DroneHealthBar.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 50, VisibleBoundsWorldspace.MaxY - 250);
            DroneHealthBar.Scale = 0.7f;
            DroneHealthBar.Rotation = 90;
            AddChild(DroneHealthBar, 20);

            ScoreLabel = LabelCreator.CreateLabel(AppResources.Score.ToUpper() + ": " + 0, "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Right);
            // Anchored at its left-middle point, so a longer score text grows away from the
            // label's position.
            ScoreLabel.AnchorPoint = new CCPoint(0f, 0.5f);
            ScoreLabel.Position = new CCPoint(VisibleBoundsWorldspace.MaxX - 50, DroneHealthBar.PositionY - 170);
            ScoreLabel.Rotation = 90;
            AddChild(ScoreLabel, 20);

            // The drone receives the health bar; its BumperMoveSpeed is set from PixelMoveSpeed
            // here and again in StartNextLevel, and z-order 100 keeps it above bases (0) and
            // enemies (10).
            Drone = new PlayerDrone(DroneHealthBar);
            Drone.Position = new CCPoint(x, y);
            Drone.BaseScale = BaseScale;
            Drone.DroneScale = DroneScale;
            Drone.BumperMoveSpeed = PixelMoveSpeed;
            Drone.RotationAngle = 90;
            AddChild(Drone, 100);
        }

        private void AddAboutTable()
        {
            // The rectangle runs from the origin to MaxX, MaxY at z-order 900; the table (1000)
            // and the OK button (1001) stack above it and below the exit button (2000).
            BackgroundDrawNode = new CCDrawNode();
            BackgroundDrawNode.DrawRect(new CCRect(0, 0, VisibleBoundsWorldspace.MaxX, VisibleBoundsWorldspace.MaxY), new CCColor4B(0, 0, 0, 150));
            AddChild(BackgroundDrawNode, 900);

            AboutTableSprite = new CCSprite("images/DroneAndBaseImages/AboutTable.png");
            AboutTableSprite.Position = VisibleBoundsWorldspace.Center;
            AboutTableSprite.Rotation = 90;
            AddChild(AboutTableSprite, 1000);

            OKButton = FancyButton.FancyButtonFactory(FancyButtonType.Wide, FancyButtonVisual.Text, AppResources.Next.ToUpper(), 1f);
            // The table is rotated 90 degrees, so its height lies along x; the button sits half
            // that height plus 50 px left of center, just outside the table.
            OKButton.Position = new CCPoint(VisibleBoundsWorldspace.MidX - AboutTableSprite.ScaledContentSize.Height / 2 - 50, VisibleBoundsWorldspace.MidY);
            OKButton.Rotation = 90;
            OKButton.Click_ended += OKButtonClickEnded;
            AddChild(OKButton, 1001);

            // Take-off stays locked until OKButtonClickEnded enables it, so play cannot start
            // under the overlay.
            AutoTakeOffButton.Disable();
        }

        private void OKButtonClickEnded(object sender, EventArgs args)
        {
            BackgroundDrawNode.RemoveFromParent(true);
            AboutTableSprite.RemoveFromParent(true);
            OKButton.RemoveFromParent(true);

            // The handler is detached before Dispose, so it runs only once and leaves no
            // subscription on the released button.
            OKButton.Click_ended -= OKButtonClickEnded;
            OKButton.Dispose();

            AutoTakeOffButton.Enable();
            BackspaceButton.Enable();
        }
        /// <summary>
        /// Metoda nacita vsetky textury do Texture Cache.
        /// </summary>
        void PreloadTextures()
        {
            // Sprite frame sheets for drones and bases; UnloadTextures removes exactly these two.
            CCSpriteFrameCache.SharedSpriteFrameCache.AddSpriteFrames("images/DroneAndBaseImages/SpriteSheetRalveVo.plist", "images/DroneAndBaseImages/SpriteSheetRalveVo.png");
            CCSpriteFrameCache.SharedSpriteFrameCache.AddSpriteFrames("images/DroneAndBaseImages/BaseEffects.plist", "images/DroneAndBaseImages/BaseEffects.png");
            
            // Backgrounds for all seven levels go into the shared texture cache up front, so Reset
            // and StartNextLevel can find them there.
            for (int i = 1; i <= MaxLevel; i++)
                CCTextureCache.SharedTextureCache.AddImage(string.Concat("Background/pozadie" + i, ".jpg"));

            // 45 frames, indices 0 through 44, each padded to four digits (7 becomes 0007); this
            // large explosion is used for kills, rams and the player's death.
            for (int i = 0; i <= 44; i++)
            {
                var number = i.ToString();
                number = number.PadLeft(4, '0');
                string file = "images/ExplosionFrames/Fireball Explosion 6/FireballExplosion6_" + number + ".png";
                CCTexture2D texture = new CCTexture2D(file);

                ExplosionTexturesList.Add(texture);
            }

            // 35 frames, indices 0 through 34, for the small explosion shown on every shot hit.
            for (int i = 0; i <= 34; i++)
            {
                var number = i.ToString();
                number = number.PadLeft(4, '0');
                string file = "images/ExplosionFrames/Fireball Explosion 4/FireballExplosion4_" + number + ".png";
                CCTexture2D texture = new CCTexture2D(file);
                ShotExplosionList.Add(texture);
            }
        }

        /// <summary>
        /// Metoda slúži na odstránenie textur z Texture Cache - predovšetkým pre plynulý prechod medzi scénami a taktiež
        /// pre efektívnejšiu spotrebu pamäti zariadenia.
        /// </summary>
        void UnloadTextures()
        {
            // Only the two sprite sheets are released; the background images stay in the texture
            // cache and the explosion textures stay in their lists.
            CCSpriteFrameCache.SharedSpriteFrameCache.RemoveSpriteFrames("images/DroneAndBaseImages/SpriteSheetRalveVo.plist");
            CCSpriteFrameCache.SharedSpriteFrameCache.RemoveSpriteFrames("images/DroneAndBaseImages/BaseEffects.plist");
        }
        
        private void HandleShootClick(object sender, EventArgs args)
        {
            // A shot is ignored while the drone is not visible.
            if (Drone.Visible)
            {
                Drone.Shoot(1);
            }
        }

        private void HandleHeavyShootClick(object sender, EventArgs args)
        {
            if (Drone.Visible)
            {
                Drone.Shoot(3);
            }
        }

        private void HandleBackspaceClick(object sender, EventArgs args)
        {
            App.BLEMessage.SetFrontLed(0);
            // ReplaceLayer detaches and disposes this layer first, so the music calls after it
            // only touch the global audio engine.
            ReplaceLayer(new ChooseControlEndlessGameLayer());
            GlobalVariables.AudioEngine.StopBackgroundMusic();
            GlobalVariables.AudioEngine.PlayBackgroundMusic();
        }

        private void HandleAutoTakeOffClick(object sender, EventArgs args)
        {
            // The button slides 200 px left over 0.5 s and is disabled, so take-off cannot be
            // started twice.
            CCAction changeImagePosition = new CCMoveBy(0.5f, new CCPoint(-200, 0));
            AutoTakeOffButton.AddAction(changeImagePosition,false);

            AutoTakeOffButton.Disable();
            Drone.StartAutoTakeOff();

            // In drone-control mode the action button was never added, so the drone is set to fire
            // by itself.
            if (GlobalVariables.EndlessDroneControl)
            {
                Drone.StartDroneAutoShooting();
            }

            // Polls every 0.01 s; the game loops start only once the take-off actions have
            // finished.
            Schedule(ScheduleMovementCheck, 0.01f);
        }



        /// <summary>
        /// Scheduled metoda slúži na kontrolu, či dron už dokončil pohyb na ľavý okraj obrazovky - inak by s dronom nebolo možné pohybovať.
        /// </summary>
        /// <param name="delta"></param>
        private void ScheduleMovementCheck(float delta)
        {
            // Zero running actions means the take-off movement is over; until then the drone is
            // still being animated.
            if (Drone.NumberOfRunningActions == 0)
            {
                // Intervals: scrolling and base movement every 0.01 s, hit tests every 0.1 s, base
                // range checks every 0.25 s, cleanup and spawning every 1 s.
                Schedule(ScheduleBackgroundMove, 0.01f);
                Schedule(ScheduleBaseMove, 0.01f);
                Schedule(ScheduleShootHit, 0.1f);
                Schedule(ScheduleBaseAndDroneRemove, 1);
                Schedule(ScheduleRandomObjects, 1);
                Schedule(ScheduleCheckBaseInRange, 0.25f);
                
                // Unscheduling here makes this block run once per take-off; otherwise each tick
                // would schedule all loops again.
                Unschedule(ScheduleMovementCheck);

                ShootButton.Enable();
                HeavyShootButton.Enable();

                // After LevelDuration (60 s), ScheduleLevelChange tries to move on to the next
                // level.
                ScheduleOnce(ScheduleLevelChange, LevelDuration);
            }
        }

        private void StopScheduling()
        {
            // Stops every timer on this layer, then the timers and propellers of each enemy still
            // in EnemyDronesList, which freezes the field.
            UnscheduleAll();
            foreach (EnemyDrone drone in EnemyDronesList)
            {
                drone.StopRotatingProps();
                drone.UnscheduleAll();
            }
        }

        /// <summary>
        /// Metoda slúži na pohyb pozadia v gamefielde - predvšetkým pre pocit pohybu.
        /// </summary>
        /// <param name="delta"></param>
        private void ScheduleBackgroundMove(float delta)
        {
            for (int i = 0; i < BackgroundSpriteArray.Length; i++)
            {
                // A tile more than one width plus 5 px left of the screen jumps forward three
                // widths, behind the other two; for example, with a width of 1000 and MinX 0, a
                // tile at x = -1006 moves to 1994.
                if (BackgroundSpriteArray[i].PositionX < VisibleBoundsWorldspace.MinX - BackgroundSpriteArray[i].ScaledContentSize.Width - 5)
                {
                    BackgroundSpriteArray[i].PositionX += 3 * BackgroundSpriteArray[i].ScaledContentSize.Width;
                }
            }

            // Every tile moves by the same PixelMoveSpeed * delta (80 px/s with a delta of 0.01
            // gives 0.8 px), so the spacing never changes.
            for (int i = 0; i < BackgroundSpriteArray.Length; i++)
            {
                BackgroundSpriteArray[i].PositionX -= PixelMoveSpeed * delta;
            }

            // Wrecks and ground bases scroll with the background so they look fixed to the ground;
            // enemy drones and shots are not moved here.
            foreach (CCSprite Object in DeadEnemyObjectsList)
            {
                Object.PositionX -= PixelMoveSpeed * delta;
            }

            foreach (GroundBase Object in GroundBasesList)
            {
                Object.PositionX -= PixelMoveSpeed * delta;
            }
        }

        /// <summary>
        /// Metoda scheduluje pohyb bázy z ktorej sa pohybuje nadriadený dron. 
        /// </summary>
        /// <param name="delta"></param>
        private void ScheduleBaseMove(float delta)
        {
            // The starting base scrolls away with the ground; once it is past x = -200 its timer
            // stops, and the sprite is kept for Reset to move back.
            DroneBaseSprite.PositionX -= PixelMoveSpeed * delta;

            if (DroneBaseSprite.PositionX < -200)
            {
                Unschedule(ScheduleBaseMove);
            }
        }

        /// <summary>
        /// Metoda slúži na zmenu scény v rámci PhantoreaGame hry.
        /// </summary>
        /// <param name="newLayer"></param>
        protected void ReplaceLayer(CCLayer newLayer)
        {
            // This layer releases its sprite sheets, detaches and disposes itself, and only then
            // are the other layers popped out and the new layer added.
            UnloadTextures();
            this.RemoveFromParent();
            this.Dispose();
            // ToList copies the children before the loop; each child is cast to
            // IGameLayerInterface, so a child that does not implement it makes the foreach throw
            // InvalidCastException.
            foreach (IGameLayerInterface layer in GlobalVariables.ControlCocosSharpScene.Children.ToList())
            {
                if (layer as CCLayer != newLayer)
                    layer.PopOut();
            }
            // The new layer is added only if it is not already a child of the scene, so it is
            // never added twice.
            if (!GlobalVariables.ControlCocosSharpScene.Children.Contains(newLayer))
                GlobalVariables.ControlCocosSharpScene.AddChild(newLayer);
        }

        /// <summary>
        /// Metoda slúži na kontrolu trafenia nepriateľa, ak je nepriateľ živý tak dostane rameru a na novú pozíciu
        /// sa vytvorí explosion, v druhom prípade, ak nepriateľ nie je živý tak sa ik remúvne, zaháji pád na zem
        /// a na nové miesto sa vytvorí explosion.
        /// </summary>
        /// <param name="delta"></param>
        private void ScheduleShootHit(float delta)
        {
            // Both loops run from the end, so RemoveAt on the current index does not shift the
            // indices still to be visited.
            for (int ShotIndex = Drone.PlayerShotsList.Count - 1; ShotIndex >= 0; ShotIndex--)
            {
                for (int DroneIndex = EnemyDronesList.Count - 1; DroneIndex >= 0; DroneIndex--)
                {
                    // A hit means the shot's position lies inside the enemy's bounding box in
                    // layer coordinates.
                    if (EnemyDronesList[DroneIndex].BoundingBoxTransformedToParent.ContainsPoint(Drone.PlayerShotsList[ShotIndex].Position))
                    {
                        EnemyDronesList[DroneIndex].DroneHit(Drone.PlayerShotsList[ShotIndex].ShotPower);

                        // The shot is used up, and the break below ends the inner loop, so one
                        // shot damages at most one enemy and its removed index is never read
                        // again.
                        Drone.PlayerShotsList[ShotIndex].RemoveFromParent(true);
                        Drone.PlayerShotsList.RemoveAt(ShotIndex);
                        
                        // The small explosion is a child of the enemy, placed at its content
                        // center; dividing by the enemy's scale keeps the visible size at 0.25, so
                        // an enemy at scale 0.5 gives the explosion 0.5, and 0.5 × 0.5 = 0.25.
                        Explosion2D explosion = new Explosion2D(ShotExplosionList);
                        explosion.Position = EnemyDronesList[DroneIndex].ContentSize.Center;
                        explosion.Scale = 0.25f / EnemyDronesList[DroneIndex].ScaleX;
                        EnemyDronesList[DroneIndex].AddChild(explosion, 10);

                        // A killed enemy gets a big explosion just above it, starts falling and
                        // pays its DroneReward; it leaves EnemyDronesList but stays on the layer,
                        // so it no longer takes hits, collides, or holds up the level transition.
                        if (EnemyDronesList[DroneIndex].IsDead())
                        {
                            Explosion2D bigExplosion = new Explosion2D(ExplosionTexturesList);
                            bigExplosion.Scale = 0.8f;
                            bigExplosion.Position = EnemyDronesList[DroneIndex].Position;
                            AddChild(bigExplosion, EnemyDronesList[DroneIndex].ZOrder + 5);

                            EnemyDronesList[DroneIndex].StartDroneFall();

                            Drone.IncrementScore(EnemyDronesList[DroneIndex].DroneReward);
                            EnemyDronesList.RemoveAt(DroneIndex);
                        }

                        break;
                    }
                }
            }

            // Enemy shots inside the player's box deal their ShotPower and are removed.
            for (int i = EnemyShotsList.Count - 1; i >= 0; i--)
            {
                if (Drone.BoundingBoxTransformedToParent.ContainsPoint(EnemyShotsList[i].Position))
                {
                    Drone.DroneHit(EnemyShotsList[i].ShotPower);

                    EnemyShotsList[i].RemoveFromParent(true);
                    EnemyShotsList.RemoveAt(i);
                }
            }

            // Rams are checked in the same tick as shot hits, so damage from both is counted
            // before IsDead is tested.
            CheckDroneCollision();

            // DestroyDrone unschedules every timer on the layer, including this loop, so the death
            // branch runs once.
            if (Drone.IsDead())
            {
                DestroyDrone();
            }

            ScoreLabel.Text = AppResources.Score.ToUpper() + ": " + Drone.DroneScore;
        }

        /// <summary>
        /// Metoda slúži na remúvnutie bazy, ktorá sa v danom framu dostane mimo obrazovok.
        /// </summary>
        /// <param name="delta"></param>
        private void ScheduleBaseAndDroneRemove(float delta)
        {
            // Objects are dropped once they pass a margin left of the screen: 200 px for bases and
            // wrecks, 300 px for enemy drones and 100 px for enemy shots.
            for (int i = GroundBasesList.Count - 1; i >= 0; i--)
            {
                if (GroundBasesList[i].PositionX < VisibleBoundsWorldspace.MinX - 200)
                {
                    GroundBasesList[i].RemoveFromParent(true);
                    GroundBasesList[i].Dispose();
                    GroundBasesList.RemoveAt(i);
                }
            }

            for (int i = EnemyDronesList.Count - 1; i >= 0; i--)
            {
                if (EnemyDronesList[i].PositionX < VisibleBoundsWorldspace.MinX - 300)
                {
                    // An enemy that leaves the screen alive costs the player its DroneReward, the
                    // same amount a kill would have paid.
                    Drone.IncrementScore(-EnemyDronesList[i].DroneReward);
                    EnemyDronesList[i].RemoveFromParent(true);
                    EnemyDronesList[i].Dispose();
                    EnemyDronesList.RemoveAt(i);
                }
            }

            for (int i = EnemyShotsList.Count - 1; i >= 0; i--)
            {
                if (EnemyShotsList[i].PositionX < VisibleBoundsWorldspace.MinX - 100)
                {
                    EnemyShotsList[i].RemoveFromParent(true);
                    EnemyShotsList[i].Dispose();
                    EnemyShotsList.RemoveAt(i);
                }
            }

            for (int i = DeadEnemyObjectsList.Count - 1; i >= 0; i--)
            {
                if (DeadEnemyObjectsList[i].PositionX < VisibleBoundsWorldspace.MinX - 200)
                {
                    DeadEnemyObjectsList[i].RemoveFromParent(true);
                    DeadEnemyObjectsList[i].Dispose();
                    DeadEnemyObjectsList.RemoveAt(i);
                }
            }

            // This loop runs every second, so survival adds one point per second on top of the
            // rewards.
            Drone.IncrementScore(1);
        }

        /// <summary>
        /// Metoda slúži na vytvorenie všetkých **náhodne generovaných**, príp. náhodne vytváraných objektov EndlessGame modu.
        /// </summary>
        /// <param name="delta"></param>
        void ScheduleRandomObjects(float delta)
        {
            // Each second there is one independent roll each for a base, an enemy and a formation.
            AddRandomGroundBase();
            AddRandomEnemyDrone();
            AddRandomFormation();
        }

        /// <summary>
        /// Metoda slúži na vytvorenie náhodnej pozemnej základne.
        /// </summary>
        private void AddRandomGroundBase()
        {
            // Rnd.Next(100) returns 0 to 99, so a value below 5 gives a 5% chance per second; an
            // empty list forces 0, so a base always spawns when none exist.
            int baseAppear = Rnd.Next(100);
            if (GroundBasesList.Count == 0)
            {
                baseAppear = 0;
            }

            if (baseAppear < 5)
            {
                // y is drawn from MinY + 75 up to but not including MaxY - 75; the base starts 200
                // px beyond the right edge and scrolls in.
                float y = Rnd.Next((int)(VisibleBoundsWorldspace.MinY + 75), (int)(VisibleBoundsWorldspace.MaxY - 75));
                var type = (BaseTypes)BaseTypesArray.GetValue(Rnd.Next(BaseTypesArray.Length));
                GroundBase b = new GroundBase(type, Drone, EnemyDronesList);
                b.Position = new CCPoint(VisibleBoundsWorldspace.MaxX + 200, y);
                b.BaseScale = BaseScale;
                // The base is attached before its placement is checked; a base that fails
                // placement is detached again and never enters GroundBasesList.
                AddChild(b, 0);
                int counter = 0;
                // The first height and up to eight redrawn heights are tested; if all of them
                // overlap, a ninth height is drawn and the base is removed without that height
                // being tested.
                while (IsBaseOverlapping(b))
                {
                    y = Rnd.Next((int)(VisibleBoundsWorldspace.MinY + 75), (int)(VisibleBoundsWorldspace.MaxY - 75));
                    b.Position = new CCPoint(VisibleBoundsWorldspace.MaxX + 200, y);

                    if (counter > 7)
                    {
                        b.RemoveFromParent();
                        return;
                    }
                    counter++;
                }

                GroundBasesList.Add(b);
            }
        }

        private bool IsBaseOverlapping(GroundBase g)
        {
            // The candidate is not yet in GroundBasesList, so it is compared only with the bases
            // already placed, never with itself.
            foreach (GroundBase b in GroundBasesList)
            {
                if (b.BoundingBoxTransformedToParent.IntersectsRect(g.BoundingBoxTransformedToParent))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Metoda slúži na vytvorenie náhodného nepriateľa.
        /// </summary>
        private void AddRandomEnemyDrone()
        {
            // 10% chance per second, forced to 0 when no enemy exists, so an empty field gets an
            // enemy on the next tick.
            int droneAppear = Rnd.Next(100);
            if (EnemyDronesList.Count == 0)
            {
                droneAppear = 0;
            }
            
            if (droneAppear < 10)
            {
                float y = Rnd.Next((int)(VisibleBoundsWorldspace.MinY + 75), (int)(VisibleBoundsWorldspace.MaxY - 75));
                var droneType = (DroneTypes)DroneTypesArray.GetValue(Rnd.Next(DroneTypesArray.Length));
                // The enemy receives the shared shot and wreck lists that this layer hit-tests,
                // scrolls and cleans up.
                EnemyDrone e = new EnemyDrone(droneType, EnemyShotsList, DeadEnemyObjectsList);
                e.Position = new CCPoint(VisibleBoundsWorldspace.MaxX + 200, y);
                AddChild(e, 10);
                EnemyDronesList.Add(e);

                // Half of the enemies get horizontal movement plus vertical movement with an
                // argument from 300 to 998 (300–599 plus 0–399); the other half only call
                // StartVerticalMovement with no argument.
                int rotInt = Rnd.Next(2);
                
                if (rotInt == 0)
                {
                    e.StartHorizontalMovement();
                    e.StartVerticalMovement(Rnd.Next(300, 600) + Rnd.Next(400));
                }
                else
                {
                    e.StartVerticalMovement();
                }
            }
        }

        private void AddRandomFormation()
        {
            int formationAppear = Rnd.Next(100);
            
            // 4% chance per second, and only while no enemy in EnemyDronesList has FormationDrone
            // set.
            if (formationAppear < 4 && !FormationIsActive())
            {
                FormationTypes formationType = (FormationTypes)FormationTypesArray.GetValue(Rnd.Next(FormationTypesArray.Length));
                // The formation receives all three shared lists, and one randomly chosen drone
                // type is passed to it through SetDroneType.
                EnemyDroneFormation enemyFormation = new EnemyDroneFormation(formationType, EnemyShotsList, EnemyDronesList, DeadEnemyObjectsList);
                DroneTypes type = (DroneTypes)DroneTypesArray.GetValue(Rnd.Next(DroneTypesArray.Length));
                enemyFormation.SetDroneType(type);
                // The formation node is attached and then detached with cleanup within this same
                // call.
                AddChild(enemyFormation, 0);
                enemyFormation.RemoveFromParent(true);
            }
        }

        private bool FormationIsActive()
        {
            // Returns true at the first formation drone found; formation drones that were killed
            // or escaped have left the list and no longer count.
            foreach (EnemyDrone e in EnemyDronesList)
            {
                if (e.FormationDrone == true)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Metoda ma za ulohu skontrolovat, ci dron nema kolieziu s nepriatelskou lodou.
        /// </summary>
        private void CheckDroneCollision()
        {
            for (int i = EnemyDronesList.Count - 1; i >= 0; i--)
            {
                // Uses box-to-box overlap, unlike the point-in-box test used for shots.
                if (Drone.BoundingBoxTransformedToParent.IntersectsRect(EnemyDronesList[i].BoundingBoxTransformedToParent))
                {
                    Explosion2D explosion = new Explosion2D(ExplosionTexturesList);
                    explosion.Scale = 0.8f;
                    explosion.Position = EnemyDronesList[i].Position;
                    AddChild(explosion, EnemyDronesList[i].ZOrder + 5);

                    // Ramming pays the enemy's reward only while the shield is on; in every case
                    // the enemy is removed with cleanup and the player takes DroneHit(10).
                    if (Drone.ShieldOn)
                    {
                        Drone.IncrementScore(EnemyDronesList[i].DroneReward);
                    }

                    EnemyDronesList[i].RemoveFromParent(true);
                    EnemyDronesList.RemoveAt(i);
                    Drone.DroneHit(10);
                }
            }
        }

        /// <summary>
        /// Scheduled metoda slúži na volanie metódy ProcessBaseInRange ktorá kontroluje, či je aktuálna obecná srieľňa v dostrele dronu a vie mu spravit damage.
        /// </summary>
        /// <param name="delta"></param>
        private void ScheduleCheckBaseInRange(float delta)
        {
            // Every 0.25 s each base runs its own range check against the drone it was given in
            // its constructor.
            foreach(GroundBase b in GroundBasesList)
            {
                b.ProcessBaseInRange();
            }
        }

        /// <summary>
        /// Metoda slúži na zničenie hlavného dronu - remúvnutie dronu zo scény a zavolanie metody EndGame
        /// </summary>
        private void DestroyDrone()
        {
            // Timers stop first, so no loop touches the drone or the lists while it is destroyed,
            // and both fire buttons are locked.
            StopScheduling();
            ShootButton.Disable();
            HeavyShootButton.Disable();
            Drone.DestroyDrone();
            
            Explosion2D explosion = new Explosion2D(ExplosionTexturesList);
            explosion.Scale = 0.8f;
            explosion.Position = Drone.Position;
            AddChild(explosion, Drone.ZOrder + 5);

            Speaker.speak(AppResources.YourDroneWasDestroyed);
            // The score pop-up follows two seconds after the death explosion is added.
            ScheduleOnce(ScheduleEndPopUp, 2);
        }

        private void ScheduleEndPopUp(float delta)
        {
            // The field is cleared before the score table is placed on top at z-order 10000.
            RemoveAllObjects();
            EndLevelScoreTable = new PhantoreaScoreTable(Drone.DroneScore);
            AddChild(EndLevelScoreTable, 10000);

            Speaker.speak(AppResources.YourScoreIs + " " + Drone.DroneScore);

            // Currency is a tenth of the score with integer division; for example, 157 points
            // award 15.
            GlobalVariables.CurrentPlayer.PlayerMissionSystem.AwardCurrency(Drone.DroneScore / 10, true);
        }

        /// <summary>
        /// Metoda slúži na odstránenie zvyšných živých objektov - nepriatelia, bazy, strely.
        /// </summary>
        private void RemoveAllObjects()
        {
            // Every tracked object is detached with cleanup first and the lists are cleared
            // afterwards; killed enemies already dropped from EnemyDronesList are not touched
            // here.
            foreach (GroundBase b in GroundBasesList)
            {
                b.RemoveFromParent(true);
            }

            foreach (EnemyDrone e in EnemyDronesList)
            {
                e.RemoveFromParent(true);
            }

            foreach (Shot s in EnemyShotsList)
            {
                s.RemoveFromParent(true);
            }

            foreach (CCSprite s in DeadEnemyObjectsList)
            {
                s.RemoveFromParent(true);
            }

            foreach (Shot s in Drone.PlayerShotsList)
            {
                s.RemoveFromParent(true);
            }

            GroundBasesList.Clear();
            EnemyDronesList.Clear();
            EnemyShotsList.Clear();
            DeadEnemyObjectsList.Clear();
            Drone.PlayerShotsList.Clear();
        }

        /// <summary>
        /// Metoda ma za ulohu resetovat cele EndlessGame, ak sa ukonci jeden level, tak
        /// sa tato metoda zavola a nastavi sa vsetko nanovo a započne sa hrať od začiatku s tým,
        /// že použivatel vôbec nebude mať pocit, že hra predchádzajúci level neukončila.
        /// </summary>
        public void Reset()
        {
            // Base, take-off button and drone go back to their start positions; the take-off
            // button is re-enabled at MinX + 50, and firing stays locked until
            // ScheduleMovementCheck runs again.
            DroneBaseSprite.Position = new CCPoint(OriginX, OriginY);
            AutoTakeOffButton.Position = new CCPoint(VisibleBoundsWorldspace.MinX + 50, VisibleBoundsWorldspace.MidY);
            AutoTakeOffButton.Enable();

            Drone.ResetDrone(new CCPoint(OriginX, OriginY));
            DroneHealthBar.Reset();

            ShootButton.Disable();
            HeavyShootButton.Disable();

            GroundBasesList.Clear();
            EnemyDronesList.Clear();
            EnemyShotsList.Clear();
            DeadEnemyObjectsList.Clear();
            Drone.PlayerShotsList.Clear();
            
            // Speed is set to 50 and the level to 1, so the tile rebuild below loads the first
            // background.
            PixelMoveSpeed = 50;
            CurrentLevel = 1;

            // Same rebuild as in StartNextLevel: each old tile is detached and disposed before a
            // fresh tile for the current level takes its slot.
            for (int i = 0; i < BackgroundSpriteArray.Length; i++)
            {
                BackgroundSpriteArray[i].RemoveFromParent(true);
                BackgroundSpriteArray[i].Dispose();
                BackgroundSpriteArray[i] = null;
                BackgroundSpriteArray[i] = new CCSprite("Background/pozadie" + CurrentLevel + ".jpg");
                if (GlobalVariables.ScreenResolution == Resolution.Res16x10)
                {
                    BackgroundSpriteArray[i].Scale = 1.11f;
                }
                BackgroundSpriteArray[i].Position = new CCPoint(VisibleBoundsWorldspace.MidX + BackgroundSpriteArray[i].ScaledContentSize.Width * i, VisibleBoundsWorldspace.MidY);
                AddChild(BackgroundSpriteArray[i], 0);
            }

            // Requires EndLevelScoreTable to exist, as it does after ScheduleEndPopUp; the table
            // is replaced by one built from the current score at z-order 10000.
            EndLevelScoreTable.RemoveFromParent(true);
            EndLevelScoreTable.Dispose();
            EndLevelScoreTable = null;
            EndLevelScoreTable = new PhantoreaScoreTable(Drone.DroneScore);
            AddChild(EndLevelScoreTable, 10000);
        }

        protected override void Dispose(bool disposing)
        {
            // Base disposal runs first; then the tracked objects are detached, the references are
            // dropped, and the remaining children are removed and disposed.
            base.Dispose(disposing);

            RemoveAllObjects();

            Drone = null;
            DroneBaseSprite = null;
            DroneHealthBar = null;
            EndLevelScoreTable = null;
            EnemyDronesList = null;
            DeadEnemyObjectsList = null;
            EnemyShotsList = null;
            GroundBasesList = null;

            foreach (CCNode node in Children)
            {
                RemoveChild(node, true);
                node.Dispose();
            }
        }

        /// <summary>
        /// Metoda inicializuje EndlessGame scénu.
        /// </summary>
        /// <param name="mainWindow"></param>
        /// <returns></returns>
        public static CCScene EndlessGameScene(CCGameView mainWindow)
        {
            // Builds a new scene with one fresh layer; textures load in the constructor and
            // everything else in AddedToScene once the layer is in the scene.
            CCScene scene = new CCScene(mainWindow);
            EndlessGame layer = new EndlessGame();
            scene.AddChild(layer);
            return scene;
        }

        /// <summary>
        /// Metoda slúži na zmenu levelu dynamickej hry
        /// </summary>
        /// <param name="delta"></param>
        void ScheduleLevelChange(float delta)
        {
            // Level 7 gets no transition, so the last level runs until the drone dies; below it,
            // spawning stops and every 0.5 s the layer waits for the remaining enemies to be
            // killed or to leave.
            if (CurrentLevel < MaxLevel)
            {
                Unschedule(ScheduleRandomObjects);
                Schedule(ScheduleDroneMoveToNextLevel, 0.5f);
            }
        }

        void ScheduleDroneMoveToNextLevel(float delta)
        {
            if (EnemyDronesList.Count == 0)
            {
                // With the field clear, the drone's own timers and power-ups are dropped and
                // firing is locked.
                Drone.UnscheduleAll();
                Drone.RemoveAllPowerUps();
                HeavyShootButton.Disable();
                ShootButton.Disable();

                // The drone accelerates right by MaxX + 100 over 2 s and leaves the screen, and
                // its health bar is refilled for the next level.
                CCMoveBy MoveRight = new CCMoveBy(2.0f, new CCPoint(VisibleBoundsWorldspace.MaxX + 100, 0f));
                CCEaseExponentialIn EaseMove = new CCEaseExponentialIn(MoveRight);
                Drone.AddAction(EaseMove);

                DroneHealthBar.Reset();

                // Base range checks stop while the drone is away; StartNextLevel schedules them
                // again, and this poll unschedules itself so the transition runs once.
                Unschedule(ScheduleCheckBaseInRange);
                Unschedule(ScheduleDroneMoveToNextLevel);

                // The 2.5 s delay leaves the 2 s fly-out time to finish before the next level
                // begins.
                ScheduleOnce(ScheduleNextLevel, 2.5f);
            }
        }

        void ScheduleNextLevel(float delta)
        {
            // Adapts the timer callback signature to StartNextLevel.
            StartNextLevel();
        }

        /// <summary>
        /// Metoda slúži na nastavenie a spustenie ďaľsieho levelu.
        /// </summary>
        private void StartNextLevel()
        {
            // Each level is 35 px/s faster; from the initial 80, levels 1 to 7 scroll at 80, 115,
            // 150, 185, 220, 255 and 290 px/s.
            CurrentLevel++;

            PixelMoveSpeed += 35;

            // The drone's BumperMoveSpeed follows the new speed.
            Drone.BumperMoveSpeed = PixelMoveSpeed;

            ShootButton.Enable();
            HeavyShootButton.Enable();
            

            // Leftover shots, bases and wrecks are cleared; no enemies remain in the list, because
            // the transition waited for it to empty.
            RemoveAllObjects();


            // Tiles are rebuilt with the background for the new level, taken from the images
            // preloaded in PreloadTextures.
            for (int i = 0; i < BackgroundSpriteArray.Length; i++)
            {
                ((CCSprite)BackgroundSpriteArray[i]).RemoveFromParent(true);
                BackgroundSpriteArray[i].Dispose();
                BackgroundSpriteArray[i] = null;
                BackgroundSpriteArray[i] = new CCSprite("Background/pozadie" + CurrentLevel + ".jpg");
                if (GlobalVariables.ScreenResolution == Resolution.Res16x10)
                {
                    BackgroundSpriteArray[i].Scale = 1.11f;
                }
                BackgroundSpriteArray[i].Position = new CCPoint(VisibleBoundsWorldspace.MidX + BackgroundSpriteArray[i].ScaledContentSize.Width * i, VisibleBoundsWorldspace.MidY);
                AddChild(BackgroundSpriteArray[i], 0);
            }
            
            

            // Spawning, base checks and the next 60 s timer restart; scrolling, hit tests and
            // cleanup kept running through the transition.
            Schedule(ScheduleRandomObjects, 1);
            Schedule(ScheduleCheckBaseInRange, 0.25f);
            ScheduleOnce(ScheduleLevelChange, LevelDuration);

            // The drone re-enters from 400 px left of the take-off point and decelerates onto it
            // over 1 s.
            Drone.Position = new CCPoint(OriginX - 400, OriginY);
            CCMoveBy MoveRight = new CCMoveBy(1.0f, new CCPoint(400, 0f));
            CCEaseExponentialOut EaseMove = new CCEaseExponentialOut(MoveRight);
            Drone.AddAction(EaseMove);

            // The 1.5 s delay lets the 1 s entry finish before the drone's updates restart.
            ScheduleOnce(ScheduleDroneUpdatesStart, 1.5f);
        }

        void ScheduleDroneUpdatesStart(float delta)
        {
            // The transition's Drone.UnscheduleAll stopped the drone's updates; this restarts them
            // with the take-off point, and in drone-control mode it also restarts automatic fire.
            Drone.StartUpdates(new CCPoint(OriginX, OriginY));

            if (GlobalVariables.EndlessDroneControl)
            {
                Drone.StartDroneAutoShooting();
                App.BLEMessage.SetFrontLed(0);
            }
        }

        #region IGameLayerInterface Implementation

        /// <summary>
        /// Interface method.
        /// </summary>
        public void PopIn()
        {
        }

        /// <summary>
        /// Interface method.
        /// </summary>
        public void PopOut()
        {
        }

        #endregion
    }
}
