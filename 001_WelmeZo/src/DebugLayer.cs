/*
 * Debug overlay that periodically shows raw values from the BLE message parser (three debug
 * fields, firmware checksum, battery and the received game byte) and a value graph. It also has
 * buttons to rescan for a drone, request accelerometer calibration and open the Bluetooth settings
 * layer. AddedToScene creates the labels, buttons and graph, and LayerVisible then starts or stops
 * the periodic callbacks and enables or disables the buttons together with the node's visibility.
 * Because the LayerVisible setter uses graph without a null check, it should be set only after the
 * layer has been added to the scene.
 */
using System;
using System.Linq;
using CocosSharp;
using Xamarin.Forms;

namespace WelmeZo
{
	public class DebugLayer : CCLayer
	{
		public string debugText;
		private CCLabel debugLabel1;
		private CCLabel debugLabel2;
		private CCLabel debugLabel3;
		private CCLabel debugLabel5;
		private CCLabel IRLabel;
		public CCLabel debugBattery;
		private Graph graph;

		private FancyButton Connect;
		private FancyButton Calibrate;
		private FancyButton Bluetooth;

		private CCLabel DroneName;

		public bool LayerVisible
		{
			get { return this.Visible; }
			set
			{
				// Showing starts two callbacks and the graph at the same battery-debug interval,
				// and hiding unschedules those same methods, so the two branches stay paired. The
				// buttons are null-checked because they exist only after AddAssets has run.
				if (value == true)
				{
					this.Schedule(ScheduleUpdates, ProjectConstants.TimeToUpdateBatteryDebug);
					graph.StartUpdates(ProjectConstants.TimeToUpdateBatteryDebug);
					this.Schedule(ScheduleIRStatus, ProjectConstants.TimeToUpdateBatteryDebug);

					if (Connect != null)
					{
						Connect.Enable();
					}

					if (Calibrate != null)
					{
						Calibrate.Enable();
					}

					if (Bluetooth != null)
					{
						Bluetooth.Enable();
					}
				}
				else
				{                   
					this.Unschedule(ScheduleUpdates);
					this.graph.StopUpdates();
					this.Unschedule(ScheduleIRStatus);

					if (Connect != null)
					{
						Connect.Disable();
					}

					if (Calibrate != null)
					{
						Calibrate.Disable();
					}

					if (Bluetooth != null)
					{
						Bluetooth.Disable();
					}
				}
				this.Visible = value;
			}
		}

		public DebugLayer()
		{
		}

		private void AddAssets()
		{  
			// The four coloured value labels form a column 100 units in from the right edge,
			// stepping down 100 units at a time from MidY + 100 to MidY - 200.
			this.debugLabel1 = LabelCreator.CreateLabel("0", 
				ProjectConstants.FontSemiBold,
				ProjectConstants.FontSizeExtraBig,
				CCTextAlignment.Center);
			debugLabel1.Color = CCColor3B.Red;
			this.debugLabel1.Position = new CCPoint(
				VisibleBoundsWorldspace.MaxX - 100f, 
				VisibleBoundsWorldspace.MidY + 100f);
			AddChild(this.debugLabel1);

			debugLabel2 = LabelCreator.CreateLabel("0", 
				ProjectConstants.FontSemiBold,
				ProjectConstants.FontSizeExtraBig,
				CCTextAlignment.Center);
			debugLabel2.Color = CCColor3B.Green;
			this.debugLabel2.Position = new CCPoint(
				VisibleBoundsWorldspace.MaxX - 100f, 
				VisibleBoundsWorldspace.MidY);
			AddChild(this.debugLabel2);

			debugLabel3 = LabelCreator.CreateLabel("0", 
				ProjectConstants.FontSemiBold,
				ProjectConstants.FontSizeExtraBig,
				CCTextAlignment.Center);
			debugLabel3.Color = CCColor3B.Blue;
			this.debugLabel3.Position = new CCPoint(
				VisibleBoundsWorldspace.MaxX - 100f, 
				VisibleBoundsWorldspace.MidY - 100f);
			AddChild(this.debugLabel3);

			debugLabel5 = LabelCreator.CreateLabel("0", 
				ProjectConstants.FontSemiBold,
				ProjectConstants.FontSizeExtraBig,
				CCTextAlignment.Center);
			debugLabel5.Color = CCColor3B.Yellow;
			this.debugLabel5.Position = new CCPoint(
				VisibleBoundsWorldspace.MaxX - 100f, 
				VisibleBoundsWorldspace.MidY - 200f);
			AddChild(this.debugLabel5);

			debugBattery = LabelCreator.CreateLabel("0", 
				ProjectConstants.FontSemiBold,
				ProjectConstants.FontSizeExtraBig,
				CCTextAlignment.Center);
			debugBattery.Position = new CCPoint(
				VisibleBoundsWorldspace.MaxX - 60f, 
				VisibleBoundsWorldspace.MaxY - 150f);
			AddChild(this.debugBattery);

			this.IRLabel = LabelCreator.CreateLabel("", 
				ProjectConstants.FontSemiBold,
				ProjectConstants.FontSizeDebugLayer,
				CCTextAlignment.Center);
			this.IRLabel.Position = new CCPoint(
				VisibleBoundsWorldspace.MidX, 
				VisibleBoundsWorldspace.MinY + 50f);
			AddChild(this.IRLabel);

			Connect = FancyButton.FancyButtonFactory(FancyButtonType.Wide, FancyButtonVisual.Text, "Connect");
			Connect.Position = VisibleBoundsWorldspace.Center + new CCPoint(-75f, -150f);
			Connect.Scale = 0.5f;
			Connect.Click_ended += ConnectClicked;
			AddChild(Connect);

			Calibrate = FancyButton.FancyButtonFactory(FancyButtonType.Wide, FancyButtonVisual.Text, "Calib");
			Calibrate.Position = VisibleBoundsWorldspace.Center + new CCPoint(75f, -150f);
			Calibrate.Scale = 0.5f;
			Calibrate.Click_ended += (sender, e) =>
			{
				// Call for calibration
				App.BLEMessage.MSPquery(MSP.MSP_ACC_CALIBRATION);
			};
			AddChild(Calibrate);

			Bluetooth = FancyButton.FancyButtonFactory(FancyButtonType.Wide, FancyButtonVisual.Text, "BLE");
			Bluetooth.Position = VisibleBoundsWorldspace.Center + new CCPoint(-150f, -100f);
			Bluetooth.Scale = 0.5f;
			Bluetooth.Click_ended += (sender, e) =>
			{
				// Call for bluetooth settings layer
				GlobalVariables.ControlScreenLayer.AddChild(new SetBluetoothLayer(), int.MaxValue);
			};
			AddChild(Bluetooth);


			DroneName = LabelCreator.CreateLabel(GlobalVariables.CurrentPlayer.Drone,
				ProjectConstants.FontSemiBold, ProjectConstants.FontSizeDebugLayer);
			DroneName.Position = VisibleBoundsWorldspace.Center + new CCPoint(150f, -100f);
			AddChild(DroneName);
		}

		private void ConnectClicked(object sender, EventArgs e)
		{
			// This drops any current link and restarts scanning. Unscheduling first keeps a single
			// search callback even when Connect is pressed repeatedly.
			App.BluetoothLE.DisconnectDevice();
			App.BluetoothLE.StartScanning();
			// Schedule every 0.2s a connection test
			this.Unschedule(ScheduleSearch);
			this.Schedule(ScheduleSearch, ProjectConstants.TimeToCheckSearch);
		}

		private void ScheduleSearch(float delta)
		{
			// ConnectByRange is polled on each tick until it reports success, and then polling
			// stops; if it never succeeds, the callback keeps running.
			if (App.BluetoothLE.ConnectByRange())
			{
				this.Unschedule(ScheduleSearch);
			}
		}
		#region Initialization

		protected override void AddedToScene()
		{
			base.AddedToScene();
			AddAssets();
			// The graph is built with twice DebugLayerGraphSize and is offset from the screen
			// centre by DebugLayerGraphSize on both axes, which is half that size. Its values are
			// framed from -1 to 1 over a time span from 0 to DebugLayerGraphTimeMax.
			graph = new Graph(2*ProjectConstants.DebugLayerGraphSize);
			graph.Position = new CCPoint(VisibleBoundsWorldspace.MidX - ProjectConstants.DebugLayerGraphSize, 
				VisibleBoundsWorldspace.MidY - ProjectConstants.DebugLayerGraphSize);
			AddChild(graph);
			graph.SetTimeFrame(0f, ProjectConstants.DebugLayerGraphTimeMax);
			graph.SetValuesFrame(-1f, 1f);
		}
		#endregion

		#region Schedule updates
		private void ScheduleUpdates(float delta)
		{
			App.BLEMessage.check_debug();
			this.debugLabel5.Text =  App.BLEMessage.MwGui.FirmwareCheckSum.ToString();
			this.debugLabel1.Text = string.Format("{0}",App.BLEMessage.MwGui.debug1);
			this.debugLabel2.Text = string.Format("{0}", App.BLEMessage.MwGui.debug2);
			this.debugLabel3.Text = string.Format("{0}", App.BLEMessage.MwGui.debug3);
			// The int cast truncates vBat, so a reading of 11.8 shows as 11.
			this.debugBattery.Text = string.Format("{0}", (int) App.BLEMessage.MwGui.vBat);
			// The drone name is refreshed on each tick, so a change of drone shows without
			// rebuilding the layer.
			DroneName.Text = GlobalVariables.CurrentPlayer.Drone;


		}

		private void ScheduleIRStatus(float delta)
		{
			// If something got positive from the goals
			if (App.BLEMessage.MwGui.dnb_rcv_game != 0)
			{
			    // The sound plays on every tick while the byte is non-zero, not once per change.
			    GlobalVariables.AudioEngine.PlaySound("Charged.mp3");
			}
			// Placeholder {1} takes the binary string and {0} the raw number; the binary form is
			// padded to eight digits, so a byte of 5 renders as "bits: 00000101 byte: 5".
			this.IRLabel.Text = string.Format("bits: {1} byte: {0}", App.BLEMessage.MwGui.dnb_rcv_game, Convert.ToString(App.BLEMessage.MwGui.dnb_rcv_game, 2).PadLeft(8,'0'));
			App.BLEMessage.check_game();
		}

		#endregion
	}
}
