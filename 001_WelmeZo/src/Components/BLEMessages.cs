/*
 * Builds command frames for a drone and sends them over a BluetoothLE link, and parses the framed
 * replies that arrive as BLE notifications. A framed command is '$', 'D', '<', a payload size, a
 * command byte, the payload and an XOR checksum over size, command and payload. Most senders go
 * through WriteData, which honours StopSending and logs a messages-per-second count;
 * SetSerialNumber and SetBluetoothName write straight to the link. Incoming bytes drive a
 * byte-by-byte state machine kept in static fields, and frames that pass the checksum are decoded
 * by evaluate_command into the shared MWGuiInfo. Control values set in MwGui and in the diff and
 * Nitro fields are read at send time, and the isFlying value decoded from replies decides when the
 * emergency-stop repeat timer stops.
 */
using System;
using System.Diagnostics;
using System.Timers;

namespace WelmeZo
{
    public class BLEMessages
    {
        /// <summary>
        /// Link used for writes; its NotificationReceived event feeds every incoming payload to
        /// ReceiveCharacteristic.
        /// </summary>
        BluetoothLE Bluetooth;
        /// <summary>
        /// Shared state: callers set control inputs here before a send, and evaluate_command stores
        /// decoded replies here.
        /// </summary>
        public MWGuiInfo MwGui = new MWGuiInfo();

        /// <summary>
        /// When true, WriteData drops every frame; SetSerialNumber and SetBluetoothName call
        /// Bluetooth.WriteData directly and still send.
        /// </summary>
        public bool StopSending;

        /// <summary>
        /// Trim offsets: pitch and roll diffs are added after the tilt bounds are applied and the
        /// sum is cast to byte, so it wraps outside 0..255; yaw_diff is added before yaw is
        /// bounded.
        /// </summary>
        public short pitch_diff;
        public short yaw_diff;
        public short roll_diff;
        /// <summary>
        /// Override values: when nonzero, each replaces the computed channel in its frame. Zero
        /// means "use the normal value", so zero itself cannot be forced through an override.
        /// </summary>
        public byte PitchNitro;
        public byte RollNitro;
        /// <summary>
        /// YawNitro is a short and is written as two little-endian bytes in place of the computed
        /// yaw.
        /// </summary>
        public short YawNitro;
        public byte ThrottleNitro;
        public byte VerticalNitro;

        public BLEMessages(BluetoothLE bluetooth)
        {
            Bluetooth = bluetooth;
            // Each notification payload is parsed as soon as the event is raised, on whichever
            // thread raises it.
            Bluetooth.NotificationReceived += (sender, e) => ReceiveCharacteristic(e.Data);
            // Created here with a 100 ms period and auto-reset, but it only runs once
            // EmergencyStop starts it.
            EmergencyStopTimer = new Timer(100);
            EmergencyStopTimer.Elapsed += new ElapsedEventHandler(EmergencyElapsed);
            EmergencyStopTimer.AutoReset = true;
        }

        /// <summary>
        /// Parser states. Each state names the last part of a reply header already accepted;
        /// HEADER_CMD means payload and checksum bytes are expected next.
        /// </summary>
        const byte IDLE = 0;
        const byte HEADER_START = 1;
        const byte HEADER_M = 2;
        const byte HEADER_ARROW = 3;
        const byte HEADER_SIZE = 4;
        const byte HEADER_CMD = 5;
        const byte HEADER_ERR = 6;

        /// <summary>
        /// Outgoing frames use '&lt;' as the third byte; replies are accepted with '&gt;' or byte
        /// 33 in that position.
        /// </summary>
        const byte MESSAGE_DOLLAR = 0x24; // $
        const byte MESSAGE_CHAR = (byte)'D';
        const byte MESSAGE_LESS = (byte)'<';
        /// <summary>
        /// Parser position and running frame values are static. They persist across notifications,
        /// so a frame split over several BLE packets still assembles, and they are shared by every
        /// BLEMessages instance.
        /// </summary>
        static byte c_state = IDLE;
        static bool err_rcvd = false;
        static byte offset = 0;
        static byte dataSize = 0;
        static byte checksum = 0;
        static byte cmd = 0;
        /// <summary>
        /// serial_error_count counts checksum mismatches. serial_packet_rx_count grows only for
        /// valid frames received while telemetry_started equals 1.
        /// </summary>
        static int serial_error_count = 0;
        static int serial_packet_rx_count = 0;
        static int telemetry_started = 0;
        static int response_counter = 0;
        static byte last_response = 0;
        /// <summary>
        /// count and s measure how many frames WriteData passes to the link per second, for its
        /// console log.
        /// </summary>
        int count = 0;
        Stopwatch s = new Stopwatch();

        /// <summary>
        /// SendTimeStamp sends the elapsed milliseconds of this stopwatch.
        /// </summary>
        Stopwatch sw = new Stopwatch();
        /// <summary>
        /// Payload of the frame in progress, filled by ReceiveCharacteristic and read from index 0
        /// by evaluate_command. Sizes above 150 are rejected before any byte is stored, so the
        /// 300-byte buffer is never overrun.
        /// </summary>
        byte[] inBuf = new byte[300];

        /// <summary>
        /// Added to CurrentPlayer.MaximalTilt to widen the pitch and roll band, or to narrow it
        /// when negative.
        /// </summary>
        public int TemporaryTiltLimit = 0;

        /// <summary>
        /// Consumes one byte per loop step, and any unexpected header byte returns to IDLE to wait
        /// for the next '$'. Example: '$','D','&gt;',2,109,lo,hi,chk with chk = 2^109^lo^hi. lo and
        /// hi go to inBuf[0] and inBuf[1], chk is compared, and the state returns to IDLE.
        /// </summary>
        void ReceiveCharacteristic(byte[] data)
        {
            var c = data;
            for (int i = 0; i < c.Length; i++)
            {
                switch (c_state)
                {
                    case IDLE:
                        c_state = (c[i] == MESSAGE_DOLLAR) ? HEADER_START : IDLE;
                        break;
                    case HEADER_START:
                        c_state = (c[i] == MESSAGE_CHAR) ? HEADER_M : IDLE;
                        break;
                    case HEADER_M:
                        if (c[i] == (byte)'>')
                        {
                            c_state = HEADER_ARROW;
                        }
                        else if (c[i] == 33)
                        {
                            c_state = HEADER_ERR;
                        }
                        else
                        {
                            c_state = IDLE;
                        }
                        break;
                    case HEADER_ARROW:
                    case HEADER_ERR:
                        // Both markers share the size handling; err_rcvd records which marker
                        // opened the frame, for the checksum stage.
                        err_rcvd = c_state == HEADER_ERR;
                        dataSize = c[i];
                        offset = 0;
                        checksum = 0;
                        // The checksum starts from the size byte; the command and each payload
                        // byte are XORed in after it.
                        checksum ^= c[i];
                        c_state = HEADER_SIZE;
                        // Oversized lengths are dropped here so inBuf writes stay in bounds. The
                        // rest of that frame is then scanned as noise until the next '$'.
                        if (dataSize > 150)
                            c_state = IDLE;

                        break;
                    case HEADER_SIZE:
                        cmd = c[i];
                        checksum ^= c[i];
                        c_state = HEADER_CMD;
                        break;
                    case HEADER_CMD:
                        // Collects exactly dataSize payload bytes, and the following byte is taken
                        // as the checksum. With size 0, the first byte after the command is the
                        // checksum.
                        if (offset < dataSize)
                        {
                            checksum ^= c[i];
                            inBuf[offset++] = c[i];
                        }
                        else
                        {

                            if (checksum == c[i])
                            {

                                // Frames opened with the error marker update last_response but are
                                // never decoded, so MwGui keeps its previous values.
                                if (err_rcvd)
                                {
                                    if (telemetry_started == 1)
                                        serial_packet_rx_count++;

                                    last_response = cmd;
                                }//if(err_rcvd)
                                else
                                {
                                    if (telemetry_started == 1)
                                        serial_packet_rx_count++;

                                    last_response = cmd;
                                    evaluate_command(cmd);
                                }
                            }//if(checksum==c)
                            else
                            {
                                // A mismatch only counts the error; the payload is discarded
                                // without being decoded.
                                serial_error_count++;
                            }//checsum==c

                            // Resets whether the checksum matched or not, so a bad frame affects
                            // only itself.
                            c_state = IDLE;
                        }//else ... if(offset<dataSize)
                        break;
                }//switch(c_state)
            }//for(int i
        }//ReceiveCharacteristic


        /// <summary>
        /// Starts the rate stopwatch even while sending is suppressed, but count includes only
        /// frames actually written. The log fires on the first write after more than a second has
        /// passed, then the stopwatch and count reset.
        /// </summary>
        void WriteData(byte[] data)
        {
            if (!s.IsRunning)
                s.Start();
            if (StopSending)
                return;
            Bluetooth.WriteData(data);
            count++;
            if (s.ElapsedMilliseconds > 1000)
            {
                Console.WriteLine("MPS " + count);
                s.Restart();
                count = 0;
            }
        }//WriteData

        /// <summary>
        /// Each check_* helper, and CheckDisarmed, sends an empty-payload query. Matching replies
        /// are decoded in evaluate_command: 170 battery, 161 receiver, 109 altitude, 254 debug
        /// values, and 168 sets the Disarmed status.
        /// </summary>
        public void check_battery_status()
        {
            MSPquery(170);
        }//check_battery_status

        public void check_game()
        {
            MSPquery(161);
        }//check_game

        public void check_alt()
        {
            MSPquery(109);
        }//check_alt

        public void check_debug()
        {
            MSPquery(254);
        }//check_debug

        public void CheckDisarmed()
        {
            MSPquery(168);
        }//CheckDisarmed

        /// <summary>
        /// With a zero payload size the checksum equals the command byte; e.g. MSPquery(170) sends
        /// '$','D','&lt;',0,170,170. The command is cast to byte, so values above 255 keep only
        /// their low eight bits.
        /// </summary>
        public void MSPquery(int command)
        {
            byte checksum = 0;
            byte[] buffer = new byte[10];

            buffer[0] = MESSAGE_DOLLAR;
            buffer[1] = 0x44;
            buffer[2] = (byte)'<';

            buffer[3] = 0;
            checksum ^= buffer[3];

            buffer[4] = (byte)command;
            checksum ^= buffer[4];

            buffer[5] = checksum;
            WriteData(buffer);
        }//MSPquery


        /// <summary>
        /// Builds one raw RC frame from MwGui inputs. The payload is roll, pitch, yaw low byte, yaw
        /// high byte and throttle, which is the declared size of 5; with the header and checksum
        /// this fills the 11-byte buffer.
        /// </summary>
        public void send_raw_rc()
        {
            byte[] buffer = new byte[11];
            int offset = 0;
            byte checksum = 0;

            buffer[offset++] = MESSAGE_DOLLAR;
            buffer[offset++] = 0x44;
            buffer[offset++] = (byte)'<';
            buffer[offset++] = 5;
            buffer[offset++] = 150; //MSP_SET_RAW_RC
            // The bounds passed to Helpers.Clamp are 127 minus and 127 plus (MaximalTilt +
            // TemporaryTiltLimit). E.g. a tilt of 40 plus 10 gives bounds 77 and 177; if Clamp
            // yields 177 for an input of 200 and pitch_diff is -7, the byte sent is 170.
            byte pitch = (byte)(Helpers.Clamp(MwGui.dnb_pitch, 127 - (GlobalVariables.CurrentPlayer.MaximalTilt + TemporaryTiltLimit), 127 + (GlobalVariables.CurrentPlayer.MaximalTilt + TemporaryTiltLimit)) + pitch_diff);
            byte roll = (byte)(Helpers.Clamp(MwGui.dnb_roll, 127 - (GlobalVariables.CurrentPlayer.MaximalTilt + TemporaryTiltLimit), 127 + (GlobalVariables.CurrentPlayer.MaximalTilt + TemporaryTiltLimit)) + roll_diff);

            // Roll is written before pitch in the payload, the reverse of the order in which they
            // are computed.
            if (RollNitro == 0)
                buffer[offset++] = roll;
            else
                buffer[offset++] = RollNitro;
            if (PitchNitro == 0)
                buffer[offset++] = pitch;
            else
                buffer[offset++] = PitchNitro;

            // dnb_YawDegrees 0 sends yaw plus yaw_diff with bounds 0 and 254, so an in-range
            // result leaves the high byte 0 unless YawNitro overrides it. Mode 1 sends
            // dnb_yaw_angle + 434 as 16-bit little-endian; e.g. angle 90 gives 524, sent as 0x0C,
            // 0x02.
            if (MwGui.dnb_YawDegrees == 0)
            {
                if (YawNitro == 0)
                {
                    short yaw = (short)Helpers.Clamp(MwGui.dnb_yaw + yaw_diff, 0, 254);
                    buffer[offset++] = (byte)((yaw) & 0xff);
                    buffer[offset++] = (byte)((yaw >> 8) & 0xff);
                }
                else
                {
                    buffer[offset++] = (byte)((YawNitro) & 0xff);
                    buffer[offset++] = (byte)((YawNitro >> 8) & 0xff);
                }
            }
            else if (MwGui.dnb_YawDegrees == 1)
            {
                buffer[offset++] = (byte)((MwGui.dnb_yaw_angle + 434) & 0xff);
                buffer[offset++] = (byte)((MwGui.dnb_yaw_angle + 434) >> 8 & 0xff);
            }

            // Throttle gets bounds 0 and 254 before the byte cast, and ThrottleNitro replaces it
            // when nonzero.
            byte throttle = (byte)Helpers.Clamp(MwGui.dnb_throttle, 0, 254); ;
            if (ThrottleNitro == 0)
                buffer[offset++] = throttle;
            else
                buffer[offset++] = ThrottleNitro;

            // XOR starts at index 3, so the size, command and payload are covered and the three
            // header bytes are not.
            for (int i = 3; i < offset; i++)
            {
                checksum ^= buffer[i];
            }
            buffer[offset++] = checksum;
            WriteData(buffer);
        }//send_raw_rc

        /// <summary>
        /// Same frame as send_raw_rc, but roll, pitch and yaw come from the arguments. Throttle,
        /// yaw mode, yaw angle, the diffs and the Nitro overrides still come from fields, so those
        /// must be set before calling.
        /// </summary>
        public void send_raw_rc_values(byte roll, byte pitch, short yaw)
        {
            byte[] buffer = new byte[11];
            int offset = 0;
            byte checksum = 0;

            buffer[offset++] = MESSAGE_DOLLAR;//0x24
            buffer[offset++] = 0x44;
            buffer[offset++] = (byte)'<';
            buffer[offset++] = 5;
            buffer[offset++] = 150; //MSP_SET_RAW_RC
            byte pitchx = (byte)(Helpers.Clamp(pitch, 127 - (GlobalVariables.CurrentPlayer.MaximalTilt + TemporaryTiltLimit), 127 + (GlobalVariables.CurrentPlayer.MaximalTilt + TemporaryTiltLimit)) + pitch_diff);
            byte rollx = (byte)(Helpers.Clamp(roll, 127 - (GlobalVariables.CurrentPlayer.MaximalTilt + TemporaryTiltLimit), 127 + (GlobalVariables.CurrentPlayer.MaximalTilt + TemporaryTiltLimit)) + roll_diff);

            if (RollNitro == 0)
                buffer[offset++] = rollx;
            else
                buffer[offset++] = RollNitro;
            if (PitchNitro == 0)
                buffer[offset++] = pitchx;
            else
                buffer[offset++] = PitchNitro;

            if (MwGui.dnb_YawDegrees == 0)
            {
                if (YawNitro == 0)
                {
                    short yawx = (short)Helpers.Clamp(yaw + yaw_diff, 0, 254);
                    buffer[offset++] = (byte)((yawx) & 0xff);
                    buffer[offset++] = (byte)((yawx >> 8) & 0xff);
                }
                else
                {
                    buffer[offset++] = (byte)((YawNitro) & 0xff);
                    buffer[offset++] = (byte)((YawNitro >> 8) & 0xff);
                }
            }
            else if (MwGui.dnb_YawDegrees == 1)
            {
                buffer[offset++] = (byte)((MwGui.dnb_yaw_angle + 434) & 0xff);
                buffer[offset++] = (byte)((MwGui.dnb_yaw_angle + 434) >> 8 & 0xff);
            }

            byte throttle = (byte)Helpers.Clamp(MwGui.dnb_throttle, 0, 254); ;
            if (ThrottleNitro == 0)
                buffer[offset++] = throttle;
            else
                buffer[offset++] = ThrottleNitro;

            for (int i = 3; i < offset; i++)
            {
                checksum ^= buffer[i];
            }
            buffer[offset++] = checksum;
            WriteData(buffer);
        }//send_raw_rc_values


        /// <summary>
        /// Packs the left and right levels into one byte per channel: left/32 (0..7) shifted into
        /// the high nibble, plus right/32 in the low nibble. E.g. left 200 and right 100 give
        /// (6&lt;&lt;4)+3 = 0x63. The packed values are stored back into MwGui.dnb_snd_R/G/B before
        /// they are sent.
        /// </summary>
        public void send_dnb_color()
        {
            byte[] buffer = new byte[9];
            int offset = 0;
            byte checksum = 0;

            buffer[offset++] = MESSAGE_DOLLAR;
            buffer[offset++] = 0x44;
            buffer[offset++] = (byte)'<';
            buffer[offset++] = 3;
            buffer[offset++] = 164;//MSP_SND
            MwGui.dnb_snd_R = (byte)((MwGui.dnb_snd_R_left / 32) << 4);
            MwGui.dnb_snd_G = (byte)((MwGui.dnb_snd_G_left / 32) << 4);
            MwGui.dnb_snd_B = (byte)((MwGui.dnb_snd_B_left / 32) << 4);
            MwGui.dnb_snd_R += (byte)(MwGui.dnb_snd_R_right / 32);
            MwGui.dnb_snd_G += (byte)(MwGui.dnb_snd_G_right / 32);
            MwGui.dnb_snd_B += (byte)(MwGui.dnb_snd_B_right / 32);
            buffer[offset++] = MwGui.dnb_snd_R;
            buffer[offset++] = MwGui.dnb_snd_G;
            buffer[offset++] = MwGui.dnb_snd_B;

            for (int i = 3; i < offset; i++)
            {
                checksum ^= buffer[i];
            }
            buffer[offset++] = checksum;
            WriteData(buffer);

        }//send_dnb_color

        /// <summary>
        /// Calls DroneDevice.SetDroneColor with the player's colour first, then sends the packed
        /// colour bytes under command 166. The left and right levels are read from MwGui after that
        /// call returns.
        /// </summary>
        public void SendDefaultColor()
        {
            DroneDevice.SetDroneColor(GlobalVariables.CurrentPlayer.GetColor());
            byte[] buffer = new byte[9];
            int offset = 0;
            byte checksum = 0;

            buffer[offset++] = MESSAGE_DOLLAR;
            buffer[offset++] = 0x44;
            buffer[offset++] = (byte)'<';
            buffer[offset++] = 3;
            buffer[offset++] = 166;//MSP_SND_DEFAULT
            MwGui.dnb_snd_R = (byte)((MwGui.dnb_snd_R_left / 32) << 4);
            MwGui.dnb_snd_G = (byte)((MwGui.dnb_snd_G_left / 32) << 4);
            MwGui.dnb_snd_B = (byte)((MwGui.dnb_snd_B_left / 32) << 4);
            MwGui.dnb_snd_R += (byte)(MwGui.dnb_snd_R_right / 32);
            MwGui.dnb_snd_G += (byte)(MwGui.dnb_snd_G_right / 32);
            MwGui.dnb_snd_B += (byte)(MwGui.dnb_snd_B_right / 32);
            buffer[offset++] = MwGui.dnb_snd_R;
            buffer[offset++] = MwGui.dnb_snd_G;
            buffer[offset++] = MwGui.dnb_snd_B;

            for (int i = 3; i < offset; i++)
            {
                checksum ^= buffer[i];
            }
            buffer[offset++] = checksum;
            WriteData(buffer);

        }//SendDefaultColor

        /// <summary>
        /// dnb_alt_hold is sent low byte first; e.g. 300 becomes 0x2C, 0x01.
        /// </summary>
        public void send_alt()
        {
            byte[] buffer = new byte[8];
            int offset = 0;
            byte checksum = 0;

            buffer[offset++] = MESSAGE_DOLLAR;
            buffer[offset++] = 0x44;
            buffer[offset++] = (byte)'<';
            buffer[offset++] = 2;
            buffer[offset++] = 163;//MSP_ALT

            buffer[offset++] = (byte)((MwGui.dnb_alt_hold) & 0xff);
            buffer[offset++] = (byte)((MwGui.dnb_alt_hold >> 8) & 0xff);

            for (int i = 3; i < offset; i++)
            {
                checksum ^= buffer[i];
            }
            buffer[offset++] = checksum;
            WriteData(buffer);

        }//send_alt

        /// <summary>
        /// One payload byte: MwGui.dnb_vert_spd, or VerticalNitro when that is nonzero.
        /// </summary>
        public void send_vert_spd()
        {
            byte[] buffer = new byte[7];
            int offset = 0;
            byte checksum = 0;

            buffer[offset++] = MESSAGE_DOLLAR;
            buffer[offset++] = 0x44;
            buffer[offset++] = (byte)'<';
            buffer[offset++] = 1;
            buffer[offset++] = 165;//MSP_SET_VERT_SPD
            if (VerticalNitro == 0)
                buffer[offset++] = MwGui.dnb_vert_spd;
            else
                buffer[offset++] = VerticalNitro;


            for (int i = 3; i < offset; i++)
            {
                checksum ^= buffer[i];
            }
            buffer[offset++] = checksum;
            WriteData(buffer);

        }//send_vert_spd

        /// <summary>
        /// Sends MwGui.dnb_snd_game as the single payload byte.
        /// </summary>
        public void send_dnb_ir()
        {
            byte[] buffer = new byte[7];
            int offset = 0;
            byte checksum = 0;

            buffer[offset++] = MESSAGE_DOLLAR;
            buffer[offset++] = 0x44;
            buffer[offset++] = (byte)'<';
            buffer[offset++] = 1;
            buffer[offset++] = 160;//MSP_DNB_SET_IR
            buffer[offset++] = MwGui.dnb_snd_game;

            for (int i = 3; i < offset; i++)
            {
                checksum ^= buffer[i];
            }
            buffer[offset++] = checksum;
            WriteData(buffer);

        }//send_dnb_ir


        /// <summary>
        /// The caller's direction byte is sent unchanged as the one payload byte.
        /// </summary>
        public void SendLoop(byte direction)
        {
            byte[] buffer = new byte[7];
            int offset = 0;
            byte checksum = 0;

            buffer[offset++] = MESSAGE_DOLLAR;
            buffer[offset++] = 0x44;
            buffer[offset++] = (byte)'<';
            buffer[offset++] = 1;
            buffer[offset++] = 175;//MSP_LOOP
            buffer[offset++] = direction;

            for (int i = 3; i < offset; i++)
            {
                checksum ^= buffer[i];
            }
            buffer[offset++] = checksum;
            WriteData(buffer);


        }//SendLoop

        /// <summary>
        /// The caller's status byte is sent unchanged as the one payload byte.
        /// </summary>
        public void SetFrontLed(byte status)
        {
            byte[] buffer = new byte[7];
            int offset = 0;
            byte checksum = 0;

            buffer[offset++] = MESSAGE_DOLLAR;
            buffer[offset++] = 0x44;
            buffer[offset++] = (byte)'<';
            buffer[offset++] = 1;
            buffer[offset++] = 169;//MSP_SET_FRONT_LED
            buffer[offset++] = status;

            for (int i = 3; i < offset; i++)
            {
                checksum ^= buffer[i];
            }
            buffer[offset++] = checksum;
            WriteData(buffer);


        }//Set red/green led

        /// <summary>
        /// SendInitialData passes 1 here when headfree mode is on and 0 otherwise.
        /// </summary>
        public void SetHeading(byte status)
        {
            byte[] buffer = new byte[7];
            int offset = 0;
            byte checksum = 0;

            buffer[offset++] = MESSAGE_DOLLAR;
            buffer[offset++] = 0x44;
            buffer[offset++] = (byte)'<';
            buffer[offset++] = 1;
            buffer[offset++] = 171;//MSP_SET_HEAD
            buffer[offset++] = status;

            for (int i = 3; i < offset; i++)
            {
                checksum ^= buffer[i];
            }
            buffer[offset++] = checksum;
            WriteData(buffer);

        }//Set Headless

        /// <summary>
        /// GlobalVariables.MaximalAltitude is sent as two little-endian bytes, so only its low 16
        /// bits reach the drone.
        /// </summary>
        public void SendMaxAltitude()
        {
            byte[] buffer = new byte[8];
            int offset = 0;
            byte checksum = 0;

            buffer[offset++] = MESSAGE_DOLLAR;
            buffer[offset++] = 0x44;
            buffer[offset++] = (byte)'<';
            buffer[offset++] = 2;
            buffer[offset++] = 172;//MSP_SET_MAX_ALT

            buffer[offset++] = (byte)((GlobalVariables.MaximalAltitude) & 0xff);
            buffer[offset++] = (byte)((GlobalVariables.MaximalAltitude >> 8) & 0xff);

            for (int i = 3; i < offset; i++)
            {
                checksum ^= buffer[i];
            }
            buffer[offset++] = checksum;
            WriteData(buffer);

        }//send_max alt

        /// <summary>
        /// SendInitialData sends 15 for Easy, 30 for Medium and 0 for every other setting.
        /// </summary>
        public void SetCrashSensitivity(byte sensitivity)
        {
            byte[] buffer = new byte[7];
            int offset = 0;
            byte checksum = 0;

            buffer[offset++] = MESSAGE_DOLLAR;
            buffer[offset++] = 0x44;
            buffer[offset++] = (byte)'<';
            buffer[offset++] = 1;
            buffer[offset++] = 173;//MSP_CRASH_SENSITIVITY
            buffer[offset++] = sensitivity;

            for (int i = 3; i < offset; i++)
            {
                checksum ^= buffer[i];
            }
            buffer[offset++] = checksum;
            WriteData(buffer);

        }//Set Crash Sensitivity

        /// <summary>
        /// Pads the decimal number with leading '0' characters to six ASCII digits; e.g. 4521 sends
        /// "004521". A ushort has at most five digits, so the payload is always 6 bytes and, with
        /// the checksum, fills the 12-byte buffer. The frame bypasses WriteData, so StopSending and
        /// the rate counter are skipped.
        /// </summary>
        public void SetSerialNumber(ushort number)
        {
            byte[] buffer = new byte[12];
            int offset = 0;
            byte checksum = 0;
            buffer[offset++] = MESSAGE_DOLLAR;
            buffer[offset++] = 0x44;
            buffer[offset++] = (byte)'<';
            buffer[offset++] = 6;
            buffer[offset++] = 183;//MSP_SET_SERIAL_NUMBER
            string s = number.ToString();
            while (s.Length < 6)
                s = '0' + s;
            for (int i = 0; i < s.Length; i++)
            {
                buffer[offset++] = Convert.ToByte(s[i]);
            }

            for (int i = 3; i < offset; i++)
            {
                checksum ^= buffer[i];
            }
            buffer[offset++] = checksum;
            Bluetooth.WriteData(buffer);
        }
        /// <summary>
        /// Sends plain text, not a framed command: "AT+NAME" followed by "DNB" and the number
        /// padded to six digits. That is 7 + 3 + 6 = 16 bytes, which exactly fills the buffer, with
        /// no checksum. Like SetSerialNumber, it bypasses StopSending.
        /// </summary>
        public void SetBluetoothName(ushort number)
        {
            byte[] buffer = new byte[16];

            int offset = 0;
            string name = "AT+NAME";
            for (int i = 0; i < name.Length; i++)

            {
                buffer[offset++] = Convert.ToByte(name[i]);
            }
            string s = "DNB" + number.ToString().PadLeft(6, '0');
            for (int i = 0; i < s.Length; i++)
            {
                buffer[offset++] = Convert.ToByte(s[i]);
            }

            Bluetooth.WriteData(buffer);
        }
        /// <summary>
        /// Sends sw's elapsed milliseconds as a four-byte little-endian int; e.g. 1500 ms sends
        /// 0xDC, 0x05, 0, 0. The first call after more than 20000 ms restarts sw, so the sent
        /// values wrap back toward zero.
        /// </summary>
        public void SendTimeStamp()
        {
            if (!sw.IsRunning)
                sw.Start();
            if (sw.ElapsedMilliseconds > 20000)
                sw.Restart();
            byte[] buffer = new byte[10];
            int offset = 0;
            byte checksum = 0;

            buffer[offset++] = MESSAGE_DOLLAR;
            buffer[offset++] = 0x44;
            buffer[offset++] = (byte)'<';
            buffer[offset++] = 4;
            buffer[offset++] = 184;//MSP_SET_TPS
            var l = (int)sw.ElapsedMilliseconds;
            buffer[offset++] = (byte)((l) & 0xff);
            buffer[offset++] = (byte)((l >> 8) & 0xff);
            buffer[offset++] = (byte)((l >> 16) & 0xff);
            buffer[offset++] = (byte)((l >> 24) & 0xff);

            for (int i = 3; i < offset; i++)
            {
                checksum ^= buffer[i];
            }
            buffer[offset++] = checksum;
            WriteData(buffer);
        }
        /// <summary>
        /// An async void method, so callers cannot await it. It sends through App.BLEMessage rather
        /// than this instance: heading first, then crash sensitivity, then query 179, with 200 ms
        /// between each. The 179 reply fills FirmwareVersion and FirmwareCheckSum.
        /// </summary>
        public async void SendInitialData()
        {
            if (GlobalVariables.CurrentPlayer.HeadfreeMode)
                App.BLEMessage.SetHeading(1);
            else
                App.BLEMessage.SetHeading(0);
            await System.Threading.Tasks.Task.Delay(200);
            if (GlobalVariables.CurrentPlayer.CurrentPlayerSettings == PlayerControlSettings.Easy)
                App.BLEMessage.SetCrashSensitivity(15);
            else if (GlobalVariables.CurrentPlayer.CurrentPlayerSettings == PlayerControlSettings.Medium)
                App.BLEMessage.SetCrashSensitivity(30);
            else
                App.BLEMessage.SetCrashSensitivity(0);
            await System.Threading.Tasks.Task.Delay(200);
            App.BLEMessage.MSPquery(179);
        }

        /// <summary>
        /// Decodes inBuf for a checksum-valid, non-error reply according to its command code.
        /// Fields are read from index 0, and BitConverter uses the platform byte order. inBuf is
        /// never cleared, so a payload shorter than a case expects leaves bytes from earlier frames
        /// in the values. Codes without a case are ignored.
        /// </summary>
        void evaluate_command(byte command)
        {
            byte i;
            // read out response command
            switch (command)
            {
                // Version, type and protocol bytes are followed by a four-byte capability mask,
                // seven bytes in all.
                case 100: //MSPquery 100
                    i = 0;
                    MwGui.version = inBuf[i++];
                    MwGui.multiType = inBuf[i++];
                    MwGui.protocol_version = inBuf[i++];
                    MwGui.capability = System.BitConverter.ToUInt32(inBuf, i);
                    i += 4;
                    response_counter++;
                    break;
                case 101: //MSPquery 101 - Status
                    i = 0;
                    MwGui.cycleTime = System.BitConverter.ToInt16(inBuf, i); i += 2;
                    MwGui.i2cErrors = System.BitConverter.ToInt16(inBuf, i); i += 2;
                    MwGui.present = System.BitConverter.ToInt16(inBuf, i); i += 2;
                    MwGui.mode = System.BitConverter.ToUInt32(inBuf, i); i += 4;
                    break;
                case 102: //MSPquery 102 - RAW IMU status
                    i = 0;
                    MwGui.ax = System.BitConverter.ToInt16(inBuf, i); i += 2;
                    MwGui.ay = System.BitConverter.ToInt16(inBuf, i); i += 2;
                    MwGui.az = System.BitConverter.ToInt16(inBuf, i); i += 2;
                    // Gyro readings are divided by 8 and magnetometer readings by 3, using integer
                    // division that truncates toward zero.
                    MwGui.gx = System.BitConverter.ToInt16(inBuf, i) / 8; i += 2;
                    MwGui.gy = System.BitConverter.ToInt16(inBuf, i) / 8; i += 2;
                    MwGui.gz = System.BitConverter.ToInt16(inBuf, i) / 8; i += 2;
                    MwGui.magx = System.BitConverter.ToInt16(inBuf, i) / 3; i += 2;
                    MwGui.magy = System.BitConverter.ToInt16(inBuf, i) / 3; i += 2;
                    MwGui.magz = System.BitConverter.ToInt16(inBuf, i) / 3; i += 2;
                    break;
                case 108://MSPquery 108 - Attitude status
                    i = 0;
                    // Both angles are divided by 10 with truncation, e.g. a raw 253 becomes 25;
                    // heading is stored as received.
                    MwGui.angx = System.BitConverter.ToInt16(inBuf, i) / 10; i += 2;
                    MwGui.angy = System.BitConverter.ToInt16(inBuf, i) / 10; i += 2;
                    MwGui.heading = System.BitConverter.ToInt16(inBuf, i); i += 2;
                    break;
                case 109: //MSPquery 109 - Altitutde status
                    i = 0;
                    MwGui.EstAlt = System.BitConverter.ToUInt16(inBuf, i); i += 2;
                    break;
                case 110: //MSPquery 110 - Analog status
                    i = 0;
                    MwGui.vBat = inBuf[i++];
                    MwGui.pMeterSum = System.BitConverter.ToUInt16(inBuf, i); i += 2;
                    MwGui.rssi = System.BitConverter.ToUInt16(inBuf, i); i += 2;
                    break;
                case 111: //MSPquery 111 - RC_TUNING

                    i = 0;
                    MwGui.rcRate = inBuf[i++];
                    MwGui.rcExpo = inBuf[i++];
                    MwGui.RollPitchRate = inBuf[i++];
                    MwGui.YawRate = inBuf[i++];
                    MwGui.DynThrPID = inBuf[i++];
                    MwGui.ThrottleMID = inBuf[i++];
                    MwGui.ThrottleEXPO = inBuf[i++];
                    response_counter++;
                    break;

                case 112: //MSPquery 112 - PID
                    i = 0;
                    for (int j = 0; j < 1; j++)
                    {
                        MwGui.pidP[j] = inBuf[i++];
                        MwGui.pidI[j] = inBuf[i++];
                        MwGui.pidD[j] = inBuf[i++];
                    }
                    response_counter++;
                    break;

                case 161: //MSPquery 161 - Receiver activity
                    i = 0;
                    MwGui.dnb_rcv_game = inBuf[i++];
                    response_counter++;
                    break;
                case 167: //MSPquery 167 - isFlying
                    i = 0;
                    MwGui.isFlying = inBuf[i++];
                    break;
                case 168: //MSPquery 168 - isArmed
                    // Any valid 168 reply marks the drone Disarmed without reading the payload.
                    GlobalVariables.drone_status = GlobalVariables.droneStatus.Disarmed;
                    break;
                case 170: //MSPquery 170 - battery_status
                    i = 0;
                    MwGui.batteryPercentage = inBuf[i++];
                    MwGui.vBat = inBuf[i++];
                    break;
                case 176: //MSPquery 176 - vibration
                    // Each 176 reply adds one; nothing in this class resets the count.
                    MwGui.vibrationCount++;
                    break;
                case 177: //MSPquery 177 - disarming
                    break;
                case 178: //MSPquery178 - softsurface sonar detection
                    // Set true by a 178 reply and never cleared in this class.
                    MwGui.SonarSoftSurface = true;
                    break;
                case 179: //Firmware version and CheckSum
                    i = 0;
                    MwGui.FirmwareVersion = System.BitConverter.ToUInt16(inBuf, i); i += 2;
                    MwGui.FirmwareCheckSum = System.BitConverter.ToUInt16(inBuf, i); i += 2;
                    Console.WriteLine("SW Version " + MwGui.FirmwareVersion + "  FW CheckSum " + MwGui.FirmwareCheckSum + " SW CheckSum " + GlobalVariables.DroneFirmwareCheckSum);
                    break;
                case 180: //MSPquery180 - PCBTemperature
                    i = 0;
                    MwGui.PCBTemperature = inBuf[i++];
                    break;
                case 208: //MSPquery208 - RESET_CONFIG
                    Console.WriteLine("MSP RESET CONFING RECEIVED");
                    break;
                case 182: //MSPquery182 - BaroTemperature
                    i = 0;
                    MwGui.BaroTemperature = inBuf[i++];
                    break;
                case 184:
                    i = 0;
                    byte[] data = new byte[4];
                    data[0] = inBuf[i++];
                    data[1] = inBuf[i++];
                    data[2] = inBuf[i++];
                    data[3] = inBuf[i++];
                    break;
                case 185:
                    i = 0;
                    // The first payload byte is an error code handed to ProcessErrorMessage.
                    byte command_id = inBuf[i++];
                    ProcessErrorMessage(command_id);
                    break;
                case 254: //MSPquery 254 - debug
                    i = 0;
                    MwGui.debug1 = System.BitConverter.ToInt16(inBuf, i); i += 2;
                    MwGui.debug2 = System.BitConverter.ToInt16(inBuf, i); i += 2;
                    MwGui.debug3 = System.BitConverter.ToInt16(inBuf, i); i += 2;
                    MwGui.debug4 = System.BitConverter.ToInt16(inBuf, i); i += 2;
                    break;
            }//switch
        }//evaluate_command


        /// <summary>
        /// Does nothing while GlobalVariables.TurnOffCalib is set. Codes 1 and 3 both add
        /// DroneUncalibratedLayer, 2 adds BarometerCalibrationLayer and 4 adds CheckMotorsLayer;
        /// other codes are ignored.
        /// </summary>
        private void ProcessErrorMessage(byte type)
        {

            if (GlobalVariables.TurnOffCalib)
                return;
            switch (type)
            {
                case 1:
                    DroneUncalibratedLayer.AddLayerToTop();
                    Console.WriteLine("Error message ACC not calibrated");
                    break;
                case 2:
                    BarometerCalibrationLayer.AddLayerToTop();
                    Console.WriteLine("Error message BARO not calibrated");
                    break;
                case 3:
                    DroneUncalibratedLayer.AddLayerToTop();
                    Console.WriteLine("Error message BOTH not calibrated");
                    break;
                case 4:
                    CheckMotorsLayer.AddLayerToTop();
                    Console.WriteLine("Check your motors");
                    break;
            }
        }
        /// <summary>
        /// Returns true for a fixed list of reply codes. It is not called within this class, and
        /// its list includes 174 but not 177 or 185, which evaluate_command handles.
        /// </summary>
        public bool IsResponseMessage(byte command)
        {
            switch (command)
            {
                case 100:
                case 101:
                case 102:
                case 108:
                case 109:
                case 110:
                case 111:
                case 112:
                case 161:
                case 167:
                case 168:
                case 170:
                case 174:
                case 176:
                case 178:
                case 179:
                case 180:
                case 182:
                case 184:
                case 208:
                case 254:

                    return true;
                default:
                    return false;
            }
        }
        #region Emergency Stop
        /// <summary>
        /// The constructor already creates this timer; the null check in EmergencyStop only
        /// rebuilds it if it has been set to null.
        /// </summary>
        Timer EmergencyStopTimer;
        /// <summary>
        /// Sends command 152 at once, then starts the 100 ms timer so the command repeats while the
        /// drone still reports flying.
        /// </summary>
        public void EmergencyStop()
        {
            if (EmergencyStopTimer == null)
            {
                EmergencyStopTimer = new Timer(100);
                EmergencyStopTimer.Elapsed += new ElapsedEventHandler(EmergencyElapsed);
                EmergencyStopTimer.AutoReset = true;
            }
            MSPquery(152);
            EmergencyStopTimer.Start();
        }

        /// <summary>
        /// Runs on a timer thread. It resends 152 while MwGui.isFlying equals 1 and stops the timer
        /// on the first tick where it does not. isFlying changes only when a 167 reply is decoded.
        /// </summary>
        void EmergencyElapsed(object sender, ElapsedEventArgs e)
        {
            if (MwGui.isFlying == 1)
            {
                MSPquery(152);
            }
            else
            {
                EmergencyStopTimer.Stop();
            }
        }
        #endregion
    }

    /// <summary>
    /// Field bag shared by callers, the senders and the reply decoder, with no locking between the
    /// notification thread, the timer thread and other writers.
    /// </summary>
    public class MWGuiInfo
    {
        public int rssi2, ax, ay, az, gx, gy, gz, magx, magy, magz;
        public ushort EstAlt;
        public int heading, present;
        public uint mode;
        public int i2cErrors, cycleTime;
        public int angx, angy;
        public byte multiType, version, protocol_version;
        public uint capability;
        /// <summary>
        /// Each PID array has one slot, matching the single loop pass in the 112 case.
        /// </summary>
        public byte[] pidP = new byte[1], pidI = new byte[1], pidD = new byte[1];
        public byte rcRate, rcExpo, RollPitchRate, YawRate, DynThrPID, ThrottleMID, ThrottleEXPO;
        public uint pMeterSum;
        public byte vBat;
        public uint rssi;
        public byte batteryPercentage, isFlying;

        /// <summary>
        /// True only when the last decoded 167 reply carried exactly 1.
        /// </summary>
        public bool IsFlying
        {
            get { return isFlying == 1; }
        }
        public int debug1, debug2, debug3, debug4;
        public int vibrationCount;
        public byte dnb_rcv_game, dnb_snd_game;
        /// <summary>
        /// Per-side colour levels from 0 to 255; the colour senders reduce each to 0..7 and pack
        /// both sides into dnb_snd_R/G/B.
        /// </summary>
        public byte dnb_snd_R_left, dnb_snd_G_left, dnb_snd_B_left, dnb_snd_R_right, dnb_snd_G_right, dnb_snd_B_right;
        public byte dnb_snd_R, dnb_snd_G, dnb_snd_B;
        public byte dnb_throttle;
        public short dnb_yaw;
        public byte dnb_pitch, dnb_roll, dnb_YawDegrees;
        public ushort dnb_alt_hold;
        public byte dnb_vert_spd;
        public short dnb_yaw_angle;
        public ushort FirmwareVersion;
        /// <summary>
        /// Stays -1 until a 179 reply is decoded, which separates "not received yet" from any real
        /// 16-bit checksum.
        /// </summary>
        public int FirmwareCheckSum = -1;
        public bool SonarSoftSurface;
        public byte PCBTemperature;
        public byte BaroTemperature;
    }//MWGuiInfo
}
