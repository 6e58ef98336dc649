/*
 * StartBootloading sends the enter command, and each matching answer that ProcessReponse parses
 * makes Answered send the next frame. The image is first written block by block, then read back
 * block by block and compared, then the exit command is sent. A watchdog checking every 100 ms
 * resends an unanswered frame, and ends the run on a lost connection or when the tries run out.
 * Answers and the watchdog may arrive on different threads, so both lock Sync. Finish stops the
 * watchdog and records the outcome in BootloadingStatus.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Timers;

namespace WelmeZo
{
    // Writes the firmware image the app carries (Firmware/DNB_112.bin) into the drone over Bluetooth and reads it back to
    // verify it. Each message is framed as the drone's MSP commands ('$' 'D' '<' size command payload xor) and the drone
    // answers it with a '$' 'D' '>' frame of the same command: 186 enters the bootloader, 187 writes a block (address u16,
    // data) and echoes the address, 188 reads a block (address u16, length) and returns the address and the data,
    // 189 starts the new firmware. One message is in flight at a time; it is sent again after a second without an answer.
    public class Bootloader : IDisposable
    {
        const byte EnterCommand = 186, WriteCommand = 187, ReadCommand = 188, ExitCommand = 189;
        /// <summary>
        /// Send sets TriesLeft to 3 and each timeout first decrements it, so a frame is resent
        /// twice and the third timeout ends the run. A 12-byte block keeps a write payload at 14
        /// bytes, which fits the frame's single size byte.
        /// </summary>
        const int BlockSize = 12, AnswerTimeout = 1000, Tries = 3;

        public bool BootloadingInProgress { get; private set; }
        /// <summary>
        /// Set at start and cleared only by Finish, so it is true exactly while a run is active.
        /// </summary>
        public bool StopReceivingOriginalMessages { get; private set; }
        /// <summary>
        /// The last frame sent, kept for the Bluetooth layer to fetch and for the watchdog to
        /// resend unchanged.
        /// </summary>
        public byte[] DataToSend { get; private set; }
        public BootloadingResult BootloadingStatus { get; private set; } = BootloadingResult.NotStarted;
        public float WritingPercentage { get; private set; }
        public float VerificationPercentage { get; private set; }

        readonly byte[] Image;
        readonly List<byte> Received = new List<byte>();
        readonly Timer Watchdog = new Timer(100);
        readonly object Sync = new object();
        byte Awaited;
        int Address, TriesLeft;
        DateTime SentAt;

        public Bootloader()
        {
            // The image is read once from the embedded resource into memory, so every write and
            // read-back uses the same bytes.
            using (var stream = typeof(Bootloader).Assembly.GetManifestResourceStream("WelmeZo.Firmware.DNB_112.bin"))
            using (var image = new MemoryStream())
            {
                stream.CopyTo(image);
                Image = image.ToArray();
            }
            Watchdog.Elapsed += WatchdogElapsed;
        }

        public void StartBootloading()
        {
            lock (Sync)
            {
                // Bytes left over from an earlier run are dropped so they cannot be parsed as
                // answers to this one.
                Received.Clear();
                WritingPercentage = 0;
                VerificationPercentage = 0;
                BootloadingStatus = BootloadingResult.InProgress;
                BootloadingInProgress = true;
                StopReceivingOriginalMessages = true;
                Send(EnterCommand, new byte[0]);
                Watchdog.Start();
            }
        }

        public void StopBootloading()
        {
            lock (Sync)
            {
                if (BootloadingInProgress)
                    Finish(BootloadingResult.NotStarted);
            }
        }

        public void ProcessReponse(byte[] data)
        {
            lock (Sync)
            {
                // Data arriving while no run is active is neither buffered nor parsed.
                if (!BootloadingInProgress)
                    return;
                Received.AddRange(data);
                byte command;
                byte[] payload;
                // One chunk may hold several frames, or one frame may span several chunks. The
                // loop therefore drains every complete frame and leaves a partial one in Received.
                // Answers to any command other than Awaited are discarded.
                while ((payload = NextAnswer(out command)) != null)
                {
                    if (command == Awaited)
                        Answered(payload);
                }
            }
        }

        // Takes the next whole '$' 'D' '>' frame with a good checksum out of what was received.
        byte[] NextAnswer(out byte command)
        {
            command = 0;
            while (Received.Count >= 6)
            {
                // Bytes ahead of a valid header are dropped one at a time until the buffer starts
                // with '$' 'D' '>' again.
                if (Received[0] != '$' || Received[1] != 'D' || Received[2] != '>')
                {
                    Received.RemoveAt(0);
                    continue;
                }
                // A frame is the 3-byte header, size, command, payload and checksum, so size + 6
                // bytes in all; a frame with size 2 waits until 8 bytes are buffered.
                int size = Received[3];
                if (Received.Count < size + 6)
                    return null;
                byte checksum = 0;
                // The checksum is the XOR of the size byte, the command byte and every payload
                // byte.
                for (int i = 3; i < size + 5; i++)
                    checksum ^= Received[i];
                bool good = checksum == Received[size + 5];
                command = Received[4];
                var payload = Received.GetRange(5, size).ToArray();
                // The frame is removed whether or not its checksum matches; a bad one is skipped
                // and the loop goes on to the next.
                Received.RemoveRange(0, size + 6);
                if (good)
                    return payload;
            }
            return null;
        }

        void Answered(byte[] payload)
        {
            // The block count rounds up: a 100-byte image gives (100 + 11) / 12 = 9 blocks, the
            // last holding 4 bytes.
            int blocks = (Image.Length + BlockSize - 1) / BlockSize;
            switch (Awaited)
            {
                case EnterCommand:
                    // Any answer to the enter command starts the write pass at address 0.
                    Address = 0;
                    SendBlock(WriteCommand);
                    break;
                case WriteCommand:
                    // An echo of the previous block's address answers a frame that was resent, so
                    // it is ignored rather than treated as a failure.
                    if (payload.Length >= 2 && Address > 0 && BitConverter.ToUInt16(payload, 0) == (ushort)(Address - BlockSize))
                        return;
                    if (payload.Length < 2 || BitConverter.ToUInt16(payload, 0) != Address)
                    {
                        Finish(BootloadingResult.WritingFailed);
                        return;
                    }
                    Address += BlockSize;
                    // With 9 blocks, the first echo moves Address to 12 and the progress to 100 *
                    // 1 / 9 ≈ 11.1 percent; Min keeps the final value at 100.
                    WritingPercentage = 100f * Math.Min(Address / BlockSize, blocks) / blocks;
                    if (Address < Image.Length)
                        SendBlock(WriteCommand);
                    else
                    {
                        // Once every block is written, the read-back pass starts again from
                        // address 0.
                        Address = 0;
                        SendBlock(ReadCommand);
                    }
                    break;
                case ReadCommand:
                    if (payload.Length >= 2 && Address > 0 && BitConverter.ToUInt16(payload, 0) == (ushort)(Address - BlockSize))
                        return;
                    // The last block may be shorter than 12 bytes, so the answer must carry
                    // exactly that length plus the two address bytes.
                    int length = Math.Min(BlockSize, Image.Length - Address);
                    if (payload.Length != length + 2 || BitConverter.ToUInt16(payload, 0) != Address
                        || !ReadBackMatches(payload, length))
                    {
                        Finish(BootloadingResult.VerificationFailed);
                        return;
                    }
                    Address += BlockSize;
                    VerificationPercentage = 100f * Math.Min(Address / BlockSize, blocks) / blocks;
                    // After the final block matches, the exit command carries the image length as
                    // two bytes from BitConverter.
                    if (Address < Image.Length)
                        SendBlock(ReadCommand);
                    else
                        Send(ExitCommand, BitConverter.GetBytes((ushort)Image.Length));
                    break;
                case ExitCommand:
                    // The answer to exit is the only path to OK.
                    Finish(BootloadingResult.OK);
                    break;
            }
        }

        // Whether the block read back (the payload after its two address bytes) is the image's block at Address.
        bool ReadBackMatches(byte[] payload, int length)
        {
            for (int i = 0; i < length; i++)
            {
                if (payload[i + 2] != Image[Address + i])
                {
                    return false;
                }
            }
            return true;
        }

        void SendBlock(byte command)
        {
            var address = BitConverter.GetBytes((ushort)Address);
            int length = Math.Min(BlockSize, Image.Length - Address);
            // A write payload is the two address bytes plus the block data; a read payload is the
            // address plus one length byte.
            var payload = new byte[command == WriteCommand ? 2 + length : 3];
            Array.Copy(address, payload, 2);
            if (command == WriteCommand)
                Array.Copy(Image, Address, payload, 2, length);
            else
                payload[2] = (byte)length;
            Send(command, payload);
        }

        void Send(byte command, byte[] payload)
        {
            var frame = new byte[payload.Length + 6];
            frame[0] = (byte)'$';
            frame[1] = (byte)'D';
            frame[2] = (byte)'<';
            frame[3] = (byte)payload.Length;
            frame[4] = command;
            payload.CopyTo(frame, 5);
            // The last byte starts at zero from the allocation and ends as the XOR of byte 3
            // through the payload's end, the rule NextAnswer checks.
            for (int i = 3; i < frame.Length - 1; i++)
                frame[frame.Length - 1] ^= frame[i];
            // Every new send resets both the expected command and the retry count.
            Awaited = command;
            TriesLeft = Tries;
            Transmit(frame);
        }

        void Transmit(byte[] frame)
        {
            // The frame is stored before SendNextBootloaderData is called, because it is handed
            // over through DataToSend. SentAt restarts the answer timeout on every transmission,
            // resends included.
            DataToSend = frame;
            SentAt = DateTime.Now;
            App.BluetoothLE.SendNextBootloaderData();
        }

        void WatchdogElapsed(object sender, ElapsedEventArgs e)
        {
            lock (Sync)
            {
                if (!BootloadingInProgress)
                    return;
                // A lost connection ends the run at once, before any timeout is checked.
                if (!App.BluetoothLE.Connected)
                    Finish(BootloadingResult.ConnectionLost);
                else if ((DateTime.Now - SentAt).TotalMilliseconds > AnswerTimeout)
                {
                    // The final failure names the stage: no answer to enter gives ResetFailed, no
                    // answer to exit gives ProgrammingFailed, and no answer to a block gives
                    // CommunicationTimeout.
                    if (--TriesLeft > 0)
                        Transmit(DataToSend);
                    else
                        Finish(Awaited == EnterCommand ? BootloadingResult.ResetFailed
                            : Awaited == ExitCommand ? BootloadingResult.ProgrammingFailed : BootloadingResult.CommunicationTimeout);
                }
            }
        }

        void Finish(BootloadingResult result)
        {
            Watchdog.Stop();
            BootloadingStatus = result;
            BootloadingInProgress = false;
            StopReceivingOriginalMessages = false;
        }

        public void Dispose()
        {
            // Disposing during a run ends it with NotStarted before the timer is released.
            StopBootloading();
            Watchdog.Dispose();
        }
    }
}
