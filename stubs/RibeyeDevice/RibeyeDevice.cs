// Stand-in for a Ribeye sensor and its link, for the tests and the example: it answers the Ribeye ASCII
// protocol in memory, computing each answer from what it was made with and what it was sent.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;

using RALMEDEX.DASLib.Communication;

namespace RALMEDEX.Stubs
{
    public class RibeyeDevice : ICommunication
    {
        #region Private Types
        private enum StatusCode : int
        {
            Idle = 0,
            Armed,
            Busy,
            DataAvailable
        }

        private class Block : ICommunicationReport
        {
            public byte[] Data { get; private set; }

            public Block(byte[] data)
            {
                Data = data;
            }
        }
        #endregion

        #region Private Data
        private const int BlockSize = 64;   // bytes a block, as a link delivers them
        private readonly object StateLock = new object();
        private readonly string SerialNumber;
        private readonly float[] LedPositions;
        private readonly int PreTriggerMS;
        private StatusCode Status = StatusCode.Idle;
        private uint PostTriggerMS;
        private DateTime TriggerTime;
        private uint? RecordedPostTriggerMS;    // post-trigger time of the recorded event, null when none
        #endregion

        #region Constructor
        public RibeyeDevice(string serialNumber, float[] ledPositions, int preTriggerMS)
        {
            SerialNumber = serialNumber;
            LedPositions = ledPositions;
            PreTriggerMS = preTriggerMS;
        }
        #endregion

        #region ICommunication
        /// <summary>
        /// Answers the command, handing the answer to receiveBlock on a worker thread, a block at a time.
        /// </summary>
        public void Send(byte[] data, Func<ICommunicationReport, CommandReceiveAction> receiveBlock)
        {
            byte[] answer;
            lock (StateLock)
            {
                answer = Answer(Encoding.ASCII.GetString(data).TrimEnd('\r', '\n'));
            }
            new Thread(() =>
            {
                for (int offset = 0; offset < answer.Length; offset += BlockSize)
                {
                    if (receiveBlock(new Block(answer.Skip(offset).Take(BlockSize).ToArray())) == CommandReceiveAction.Done)
                    {
                        break;
                    }
                }
            }).Start();
        }
        #endregion

        #region Protocol
        private byte[] Answer(string command)
        {
            int last = command.LastIndexOf('#');
            int checksum;
            if (last < 0 || !int.TryParse(command.Substring(last + 1), out checksum)
                || checksum != command.Take(last + 1).Sum(c => (int)c) % 256)
            {
                return Unknown();
            }
            string[] fields = command.Substring(0, last).Split('#');

            if (Status == StatusCode.Busy && DateTime.Now >= TriggerTime.AddMilliseconds(PostTriggerMS))
            {
                Status = StatusCode.DataAvailable;
                RecordedPostTriggerMS = PostTriggerMS;
            }

            switch (fields[0])
            {
                case "SERIAL_NUMBER":
                    return Reply("0", SerialNumber);
                case "HOW_MANY_LEDS":
                    return Reply("0", LedPositions.Length.ToString());
                case "CURRENT_POSITIONS":
                    return Reply("0", LedPositions.Length.ToString(),
                        string.Join(",", LedPositions.Select(p => p.ToString(CultureInfo.InvariantCulture))));
                case "ARM":
                    Status = StatusCode.Armed;
                    PostTriggerMS = uint.Parse(fields[1]);
                    return Reply("0");
                case "T":
                    if (Status == StatusCode.Armed)
                    {
                        Status = StatusCode.Busy;
                        TriggerTime = DateTime.Now;
                    }
                    return Reply("0");
                case "D":
                    if (Status == StatusCode.Armed)
                    {
                        Status = StatusCode.Idle;
                    }
                    return Reply("0");
                case "S":
                    return Reply("0", ((int)Status).ToString());
                case "ERASE":
                    if (Status == StatusCode.Armed || Status == StatusCode.Busy)
                    {
                        return Reply("1", "Busy");
                    }
                    RecordedPostTriggerMS = null;
                    Status = StatusCode.Idle;
                    return Reply("0", "Success");
                case "DUMPINFO":
                    if (RecordedPostTriggerMS == null)
                    {
                        return Reply("0", "0", "0");
                    }
                    return Reply("0", (-PreTriggerMS).ToString(), RecordedPostTriggerMS.ToString());
                case "DUMPBIN":
                    if (RecordedPostTriggerMS == null)
                    {
                        return Unknown();
                    }
                    return Dump(int.Parse(fields[1]), int.Parse(fields[2]));
                default:
                    return Unknown();
            }
        }

        /// <summary>
        /// The header, then a row a millisecond from start to stop: each LED's value (channel + 1) * t as a
        /// little-endian Int16, t being the time from the trigger, then the row's checksum byte.
        /// </summary>
        private byte[] Dump(int start, int stop)
        {
            List<byte> bytes = new List<byte>(Reply("0", LedPositions.Length.ToString(), (stop - start).ToString()));
            for (int t = start; t < stop; t++)
            {
                List<byte> row = new List<byte>();
                for (int channel = 0; channel < LedPositions.Length; channel++)
                {
                    row.AddRange(BitConverter.GetBytes((short)((channel + 1) * t)));
                }
                row.Add((byte)(row.Sum(b => b) % 256));
                bytes.AddRange(row);
            }
            return bytes.ToArray();
        }

        private static byte[] Reply(params string[] fields)
        {
            return Encoding.ASCII.GetBytes(string.Concat(fields.Select(f => f + "#")) + "\r\n");
        }

        private static byte[] Unknown()
        {
            return Encoding.ASCII.GetBytes("?\r\n");
        }
        #endregion
    }
}
