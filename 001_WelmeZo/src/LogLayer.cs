/*
 * Shows a horizontally scrollable row with one button per entry in GlobalVariables.AppUsers,
 * followed by a button for adding a new player. The row is handed to a HorizontalMover. Tapping a
 * player makes it GlobalVariables.CurrentPlayer and reveals the select and delete buttons. Delete
 * removes that entry from the shared list, rebuilds the row and offers an undo that puts it back
 * at its old index; each list change is saved with Data.Write. Choosing a player or starting a new
 * one pops out every layer in the scene and adds the next layer.
 */
using System;
using System.Collections.Generic;
using CocosSharp;
using WelmeZo.Localization.Resx;

namespace WelmeZo
{    
    /// <summary>
    /// Scene layer for picking, deleting or creating a player; it builds its content in
    /// AddedToScene, not in the constructor.
    /// </summary>
    public class LogLayer : CCLayer, IGameLayerInterface
    {
        /// <summary>
        /// Holds every button in the row, including the trailing new-player button, so ReloadUsers
        /// can unhook and dispose all of them.
        /// </summary>
        List<Button> UserButtons = new List<Button>();
        /// <summary>
        /// This same list instance is given to the HorizontalMover; ReloadUsers clears and refills
        /// it rather than replacing it.
        /// </summary>
        List<CCNode> MoveableObjectsList = new List<CCNode>();
        int NumberOfUsers;

        float StartPointPositionX;
        CCPoint MiddlePosition;
        /// <summary>
        /// Step between neighbouring button centres, while the row width in AddUsers uses 250 + 20
        /// = 270 per button.
        /// </summary>
        float Distance = 280f;
        /// <summary>
        /// Empty means no player is picked; otherwise it holds a Player.Name used to find the entry
        /// on delete.
        /// </summary>
        string CurrentPlayerSelected = "";

        private FancyButton SelectPlayerButton;
        private FancyButton DeletePlayerButton;
        private FancyButton UndoDeleteButton;
        private CCLabel PlayerDeleted;
        private Player DeletedPlayer;
        /// <summary>
        /// Stays -1 until a delete, so undo knows where to reinsert.
        /// </summary>
        private int DeletedPlayerPosition = -1;

        public LogLayer()
        {
        }

        public void Reset()
        {
        }

        void AddAssets()
        {
        }

        /// <summary>
        /// Must run after AddUsers in AddedToScene. The undo button and the "removed" label share
        /// the delete button's spot, so only one of them is shown at a time.
        /// </summary>
        void AddButtons()
		{
			SelectPlayerButton = FancyButton.FancyButtonFactory(FancyButtonType.Wide, FancyButtonVisual.Text, AppResources.Select.ToUpper(), 1.0f);
            SelectPlayerButton.Position = new CCPoint(VisibleBoundsWorldspace.MidX + 150f, VisibleBoundsWorldspace.MinY + 50f);
			SelectPlayerButton.Click_ended += HandleSelectPlayerClick;
			AddChild(SelectPlayerButton);

			DeletePlayerButton = FancyButton.FancyButtonFactory(FancyButtonType.Wide, FancyButtonVisual.Text, AppResources.Delete.ToUpper(), 1f);
			DeletePlayerButton.Position = new CCPoint(VisibleBoundsWorldspace.MidX - 150f, VisibleBoundsWorldspace.MinY + 50f);
			DeletePlayerButton.Click_ended += HandleDeleteClick;
            AddChild(DeletePlayerButton);

			PlayerDeleted = LabelCreator.CreateLabel("", "fonts/Montserrat-SemiBold.ttf", 15, CCTextAlignment.Right);
			PlayerDeleted.Position = DeletePlayerButton.Position - new CCPoint(80f, 0f);
			// Anchoring at the right edge makes longer names grow leftwards, away from the undo
			// button.
			PlayerDeleted.AnchorPoint = new CCPoint(1f, 0.5f);
			AddChild(PlayerDeleted);
			PlayerDeleted.Visible = false;

			UndoDeleteButton = FancyButton.FancyButtonFactory(FancyButtonType.Wide, FancyButtonVisual.Text, AppResources.Undo.ToUpper(), 1f);
			UndoDeleteButton.Scale = 0.75f;
			UndoDeleteButton.Position = DeletePlayerButton.Position;
			UndoDeleteButton.Click_ended += HandleUndoClick;
			AddChild(UndoDeleteButton);
			UndoDeleteButton.Visible = false;
        }

		/// <summary>
		/// Only reachable after HandleDeleteClick made the undo button visible, so DeletedPlayer
		/// and DeletedPlayerPosition are set. The name is reselected, but the select and delete
		/// buttons stay hidden until a player is tapped again.
		/// </summary>
		void HandleUndoClick(object sender, EventArgs e)
		{
			GlobalVariables.AppUsers.Insert(DeletedPlayerPosition, DeletedPlayer);
			CurrentPlayerSelected = DeletedPlayer.Name;
			// The row is rebuilt before DeletedPlayer is cleared, because the player is already
			// back in AppUsers.
			ReloadUsers();
            DeletedPlayer = null;
			DeletedPlayerPosition = -1;
            UndoDeleteButton.Visible = false;
			PlayerDeleted.Visible = false;
			Data.Write();
		}

		void HandleDeleteClick(object sender, EventArgs e)
		{
			SelectPlayerButton.Visible = false;
			DeletePlayerButton.Visible = false;

			// Scans from the end using the count from the last build. The break stops at the first
			// match, so if two players share a name, the later one is removed.
			for (int counter = NumberOfUsers - 1; counter >= 0; counter--)
			{
				if (CurrentPlayerSelected == GlobalVariables.AppUsers[counter].Name)
				{
					DeletedPlayer = GlobalVariables.AppUsers[counter];
					DeletedPlayerPosition = counter;
					GlobalVariables.AppUsers.RemoveAt(counter);
					// Rebuilding refreshes NumberOfUsers, which is why the loop breaks right after
					// the removal.
					ReloadUsers();
                    CurrentPlayerSelected = "";
					break;
				}
			}

            UndoDeleteButton.Visible = true;
            PlayerDeleted.Visible = true;
			PlayerDeleted.Text = DeletedPlayer.Name + " " + AppResources.Removed;
			Data.Write();
		}

		/// <summary>
		/// Saves, refreshes the control screen's player colour, then swaps this screen for
		/// IntroLayer, which pops this layer out.
		/// </summary>
		void HandleSelectPlayerClick(object sender, EventArgs args)
		{
			Data.Write();

			GlobalVariables.ControlScreenLayer.UpdatePlayerColor();
			ReplaceLayer(new IntroLayer());
		}

		protected override void AddedToScene()
		{
			base.AddedToScene();

			// AddUsers must come before AddButtons so the action buttons are added after the row.
			// Select and delete start hidden and disabled until HandlePlayerClick enables them.
			AddAssets();
			AddUsers();
			AddButtons();

            DeletePlayerButton.Visible = false;
            SelectPlayerButton.Visible = false;
            SelectPlayerButton.Disable();
			DeletePlayerButton.Disable();


            var hm = new HorizontalMover(MoveableObjectsList, VisibleBoundsWorldspace.MidX, VisibleBoundsWorldspace.MidX);
            AddChild(hm);
		}

		public void PopIn()
        {
        }

        public void PopOut()
        {
            // Disposes the layer as well, so it must not be reused after this.
            RemoveFromParent();
            Dispose();
        }

        public void PopOutAll()
        {
            // The children are copied into a new list because PopOut removes layers from the
            // collection being walked. Every scene child is cast to IGameLayerInterface.
            foreach (IGameLayerInterface layer in new List<CCNode>(GlobalVariables.ControlCocosSharpScene.Children))
            {
                if ((object)layer != this) {
                    layer.PopOut();
                }
            }
        }

        /// <summary>
        /// Pops out every scene layer except newlayer, including this one, and only then adds
        /// newlayer if it is not already a child.
        /// </summary>
        void ReplaceLayer(CCLayer newlayer)
        {
            foreach (IGameLayerInterface layer in new List<CCNode>(GlobalVariables.ControlCocosSharpScene.Children))
            {
                if ((object)layer != newlayer)
                {
                    layer.PopOut();
                }
            }

            if (!GlobalVariables.ControlCocosSharpScene.Children.Contains(newlayer))
            {
                GlobalVariables.ControlCocosSharpScene.AddChild(newlayer);
            }
        }

        void AddUsers()
        {
            UserButtons.Clear();

            NumberOfUsers = GlobalVariables.AppUsers.Count;
            // Half the row width, used to centre it. With 3 users: (750 + 40) / 2 = 395, so
            // buttons sit at MidX-395, MidX-115 and MidX+165, and the new-player button at
            // MidX+445. With 0 users the value is -10, which puts the new-player button at
            // MidX+10.
            StartPointPositionX = (NumberOfUsers * 250f + (NumberOfUsers - 1) * 20f) / 2f;
            MiddlePosition = new CCPoint(VisibleBoundsWorldspace.MidX - StartPointPositionX, VisibleBoundsWorldspace.MidY);
            

            for (var counter = 0; counter < NumberOfUsers; counter++)
            {                
                var b = new SelectPlayerButton(GlobalVariables.AppUsers[counter]);
                b.Position = new CCPoint(MiddlePosition.X + counter * Distance, VisibleBoundsWorldspace.MidY + 150f);
                AddChild(b);
                b.Click_ended += HandlePlayerClick;

                UserButtons.Add(b);
                MoveableObjectsList.Add(b);
            }

            var newPlayerButton = new Button("images/Log/avatar22");
            newPlayerButton.Position = new CCPoint(MiddlePosition.X + NumberOfUsers * Distance, VisibleBoundsWorldspace.MidY + 150f);
            AddChild(newPlayerButton);
            newPlayerButton.Click_ended += HandleNewPlayerClick;
            newPlayerButton.Name = "New Player";

            var t = LabelCreator.CreateLabel(AppResources.NewPlayer, "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Center);
            // Centred under the button in the button's own coordinates, 50 units below its origin.
            t.Position = new CCPoint(newPlayerButton.ContentSize.Center.X, -50f);
            newPlayerButton.AddChild(t);

            UserButtons.Add(newPlayerButton);
            MoveableObjectsList.Add(newPlayerButton);
        }


        /// <summary>
        /// Same layout as AddUsers, after tearing the old row down. Both handlers are removed from
        /// every button because the list mixes player buttons with the new-player button; removing
        /// a handler that is not attached does nothing.
        /// </summary>
        void ReloadUsers()
        {
			foreach (var b in UserButtons)
			{
				b.Click_ended -= HandlePlayerClick;
				b.Click_ended -= HandleNewPlayerClick;
				b.RemoveFromParent();
				b.Dispose();
			}
            UserButtons.Clear();
			MoveableObjectsList.Clear();


			NumberOfUsers = GlobalVariables.AppUsers.Count;
			StartPointPositionX = (NumberOfUsers * 250f + (NumberOfUsers - 1) * 20f) / 2f;
			MiddlePosition = new CCPoint(VisibleBoundsWorldspace.MidX - StartPointPositionX, VisibleBoundsWorldspace.MidY);


			for (var counter = 0; counter < NumberOfUsers; counter++)
			{
				var b = new SelectPlayerButton(GlobalVariables.AppUsers[counter]);
				b.Position = new CCPoint(MiddlePosition.X + counter * Distance, VisibleBoundsWorldspace.MidY + 150f);
				AddChild(b);
				b.Click_ended += HandlePlayerClick;

				UserButtons.Add(b);
				MoveableObjectsList.Add(b);
			}

			var newPlayerButton = new Button("images/Log/avatar22");
			newPlayerButton.Position = new CCPoint(MiddlePosition.X + NumberOfUsers * Distance, VisibleBoundsWorldspace.MidY + 150f);
			AddChild(newPlayerButton);
			newPlayerButton.Click_ended += HandleNewPlayerClick;
			newPlayerButton.Name = "New Player";

			var t = LabelCreator.CreateLabel(AppResources.NewPlayer, "fonts/Montserrat-SemiBold.ttf", 20, CCTextAlignment.Center);
			t.Position = new CCPoint(newPlayerButton.ContentSize.Center.X, -50f);
			newPlayerButton.AddChild(t);

			UserButtons.Add(newPlayerButton);
			MoveableObjectsList.Add(newPlayerButton);
		}

		/// <summary>
		/// Finds the player by comparing the tapped button's Name with each Player.Name. The old
		/// CurrentPlayer's trick buttons are reset first, so CurrentPlayer must not be null here.
		/// Every other player gets WasLast set to false.
		/// </summary>
		void HandlePlayerClick(object sender, EventArgs args)
		{
            var p = sender as Button;
            CurrentPlayerSelected = p.Name;

			SelectPlayerButton.Visible = true;
			DeletePlayerButton.Visible = true;

			SelectPlayerButton.Enable();
			DeletePlayerButton.Enable();

            UndoDeleteButton.Visible = false;
            PlayerDeleted.Visible = false;

            foreach(var player in GlobalVariables.AppUsers)
            {
                if (player.Name == (sender as Button).Name)
                {
                    GlobalVariables.CurrentPlayer.ResetTrickButtons();
                    
                    GlobalVariables.CurrentPlayer = player;
                    GlobalVariables.CurrentPlayer.WasLast = true;
                    GlobalVariables.CurrentPlayer.SetupTrickButtons();
                }
                else
                {
                    player.WasLast = false;
                }

            }

            // Clears every selection highlight, then marks only the tapped button.
            foreach (var b in UserButtons)
            {
                if (b is SelectPlayerButton)
                {
                    (b as SelectPlayerButton).Selected = false;
                }
            }

            if (sender is SelectPlayerButton)
			{
				(sender as SelectPlayerButton).Selected = true;
			}

        }

		/// <summary>
		/// Resets the outgoing player and replaces CurrentPlayer with a fresh Player, which is not
		/// added to AppUsers here, then switches to FirstLogLayer.
		/// </summary>
		void HandleNewPlayerClick(object sender, EventArgs args)
		{
			GlobalVariables.CurrentPlayer.ResetTrickButtons();
			GlobalVariables.CurrentPlayer.WasLast = false;
			GlobalVariables.CurrentPlayer = null;
            GlobalVariables.CurrentPlayer = new Player();
			GlobalVariables.CurrentPlayer.SetupTrickButtons();
			ReplaceLayer(new FirstLogLayer());
		}
	}
}
