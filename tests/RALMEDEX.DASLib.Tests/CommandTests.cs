/*
 * Runs each command through SyncExecute or Execute against an in-memory RibeyeDevice and checks
 * what it parses from the answers. xUnit makes a new instance per test, so each test gets a fresh
 * device that is idle with nothing recorded. The helpers build the sensor's state in order:
 * ArmSensor arms it, ArmAndTrigger adds a trigger, and RecordEvent waits out the post-trigger time
 * so that the device holds an event. Results given to a callback come back from the device's
 * thread through a ManualResetEvent.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using RALMEDEX.DASLib.Command;
using RALMEDEX.DASLib.Command.Ribeye;
using RALMEDEX.Stubs;
using Xunit;

namespace RALMEDEX.DASLib.Tests
{
    /// <summary>
    /// Each command run end to end against the stand-in sensor.
    /// </summary>
    public class CommandTests
    {
        private const AbstractCommandBase.CommandStatus Success = AbstractCommandBase.CommandStatus.Success;
        private const AbstractCommandBase.CommandStatus Failure = AbstractCommandBase.CommandStatus.Failure;
        private const int PreTriggerMS = 20;
        private const uint PostTriggerMS = 200;
        /// <summary>
        /// Mixed signs and fractions; the device sends them as "1.5,-2.25,30,4.75", and they must
        /// parse back exactly.
        /// </summary>
        private static readonly float[] Positions = { 1.5f, -2.25f, 30f, 4.75f };
        private readonly RibeyeDevice Device = new RibeyeDevice("RB-0042", Positions, PreTriggerMS);

        private void ArmSensor()
        {
            Arm arm = new Arm(Device);
            arm.TStopMS = PostTriggerMS;
            arm.TPostMS = 2 * PostTriggerMS;
            Assert.Equal(Success, arm.SyncExecute());
        }

        private void ArmAndTrigger()
        {
            ArmSensor();
            Assert.Equal(Success, new Trigger(Device).SyncExecute());
        }

        private void RecordEvent()
        {
            ArmAndTrigger();
            // This waits 50 ms past the post-trigger time. The device marks the event recorded
            // only when it answers the next command after that time.
            Thread.Sleep((int)PostTriggerMS + 50);
        }

        private DownloadTestData Download(int startMS, int stopMS, int timeoutMS = 1000)
        {
            DownloadTestData download = new DownloadTestData(Device, timeoutMS);
            download.StartTimeMS = startMS;
            download.StopTimeMS = stopMS;
            return download;
        }

        /// <summary>
        /// Mirrors the device's dump rule (channel + 1) * t with the stop time excluded: channel 3
        /// over -10 to 30 gives 40 values, from -40 to 116.
        /// </summary>
        private static short[] Samples(int channel, int startMS, int stopMS)
        {
            return Enumerable.Range(startMS, stopMS - startMS).Select(t => (short)((channel + 1) * t)).ToArray();
        }

        [Fact]
        public void QuerySerialNumber_GivesSerialNumber()
        {
            QuerySerialNumber query = new QuerySerialNumber(Device);
            Assert.Equal(Success, query.SyncExecute());
            Assert.Equal("RB-0042", query.SerialNumber);
        }

        [Fact]
        public void QueryNumberOfLEDs_GivesCount()
        {
            QueryNumberOfLEDs query = new QueryNumberOfLEDs(Device);
            Assert.Equal(Success, query.SyncExecute());
            Assert.Equal(4u, query.NumberOfLEDs);
        }

        [Fact]
        public void QueryCurrentPositions_GivesEachPosition()
        {
            QueryCurrentPositions query = new QueryCurrentPositions(Device);
            Assert.Equal(Success, query.SyncExecute());
            Assert.Equal(4, query.NumberOfChannels);
            Assert.Equal(Positions, query.Positions);

            // the answer is read on the sensor's thread, which takes the default culture
            CultureInfo.DefaultThreadCurrentCulture = PacketTests.CommaDecimal();
            try
            {
                query = new QueryCurrentPositions(Device);
                Assert.Equal(Success, query.SyncExecute());
                Assert.Equal(Positions, query.Positions);
            }
            finally
            {
                // Reset so that threads started by later tests take the system culture again.
                CultureInfo.DefaultThreadCurrentCulture = null;
            }
        }

        [Fact]
        public void PrepareForDataCollection_DropsRecordedEvent()
        {
            // The first command after the sleep moves the device out of Busy, so this step finds a
            // finished event rather than a busy sensor.
            RecordEvent();
            Assert.Equal(Success, new PrepareForDataCollection(Device).SyncExecute());

            QueryDataAvailable query = new QueryDataAvailable(Device);
            Assert.Equal(Success, query.SyncExecute());
            Assert.Equal(0f, query.TotalMS);
        }

        [Fact]
        public void ArmTriggerDisarm_StatusFollows()
        {
            // The flags follow the device's status number: Idle 0 gives all false, Armed 1 gives
            // armed and recording, Busy 2 gives all three, and DataAvailable 3 gives all false
            // again.
            Func<bool[]> status = () =>
            {
                QueryArmAndTriggerStatus query = new QueryArmAndTriggerStatus(Device);
                Assert.Equal(Success, query.SyncExecute());
                return new[] { query.IsArmed, query.IsRecording, query.IsTriggered };
            };
            Assert.Equal(new[] { false, false, false }, status());

            ArmSensor();
            Assert.Equal(new[] { true, true, false }, status());
            Assert.Equal(Success, new Disarm(Device).SyncExecute());
            Assert.Equal(new[] { false, false, false }, status());

            ArmAndTrigger();
            Assert.Equal(new[] { true, true, true }, status());
            // The status query made after this sleep is itself what moves the device from Busy to
            // DataAvailable.
            Thread.Sleep((int)PostTriggerMS + 50);
            Assert.Equal(new[] { false, false, false }, status());
        }

        [Fact]
        public void QueryDataAvailable_GivesEventTimes()
        {
            RecordEvent();
            QueryDataAvailable query = new QueryDataAvailable(Device);
            Assert.Equal(Success, query.SyncExecute());
            // The device sends the pre-trigger time as -20; the query is expected to give 20, and
            // a total of 20 + 200 = 220.
            Assert.Equal(PreTriggerMS, query.PreTriggerMS);
            Assert.Equal(PostTriggerMS, query.PostTriggerMS);
            Assert.Equal(PreTriggerMS + PostTriggerMS, query.TotalMS);
        }

        [Fact]
        public void DownloadTestData_SyncExecute_GivesChannelData()
        {
            RecordEvent();
            // 40 rows of 4 channels make a 9-byte header "0#4#40#\r\n" and 40 rows of 9 bytes.
            // That is 369 bytes, which arrive in six 64-byte blocks, so the command must join
            // blocks.
            DownloadTestData download = Download(-10, 30);
            Assert.Equal(Success, download.SyncExecute());
            Assert.Equal(4u, download.NumberOfChannels);

            short[] data;
            download.GetChannelData(0, out data);
            Assert.Equal(Samples(0, -10, 30), data);
            download.GetChannelData(3, out data);
            Assert.Equal(Samples(3, -10, 30), data);
            // Channels run from 0 to 3.
            Assert.Throws<ApplicationException>(() => download.GetChannelData(4, out data));
        }

        [Fact]
        public void DownloadTestData_Execute_ReportsToCallback()
        {
            RecordEvent();
            DownloadTestData.QueryEventDataReport report = null;
            ManualResetEvent called = new ManualResetEvent(false);
            Download(-10, 30).Execute(r => { report = r as DownloadTestData.QueryEventDataReport; called.Set(); }, "rig");

            Assert.True(called.WaitOne(2000));
            Assert.Equal(Success, report.Status);
            Assert.Equal("rig", report.CallbackObject);
            Assert.Equal(4, report.data.Length);
            for (int channel = 0; channel < 4; channel++)
            {
                Assert.Equal(Samples(channel, -10, 30), report.data[channel]);
            }
        }

        [Fact]
        public void CommandExchange_IsLogged()
        {
            RecordEvent();
            StringWriter log = new StringWriter();
            TextWriterTraceListener listener = new TextWriterTraceListener(log);
            // APILogger writes through Trace, so this listener captures the log. Trace.Listeners
            // is shared by the whole process, which is why the listener is removed in finally.
            Trace.Listeners.Add(listener);
            try
            {
                // SyncExecute logs before it returns, so the text is complete when the asserts
                // read it. RecordEvent ran before the listener was added, so its exchanges are not
                // captured.
                Assert.Equal(Success, Download(0, 2).SyncExecute());
                Assert.Equal(Success, new QueryDataAvailable(Device).SyncExecute());
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }
            Assert.Contains("Command: Arm.DownloadTestData #", log.ToString());
            Assert.Contains("DUMPBIN#0#2#", log.ToString());
            Assert.Contains("Response:", log.ToString());
            Assert.Contains("0#4#2#", log.ToString());
            Assert.Contains("Command: Information.QueryDataAvailable #", log.ToString());
        }

        [Fact]
        public void DownloadTestData_NothingRecorded_Fails()
        {
            // On a fresh device nothing is recorded, and the device answers a download with "?".
            // The 200 ms timeout bounds the wait, and both the synchronous and the callback path
            // must end in Failure, with the callback still carrying "rig".
            Assert.Equal(Failure, Download(0, 5, 200).SyncExecute());

            ICommandReport report = null;
            ManualResetEvent called = new ManualResetEvent(false);
            Download(0, 5, 200).Execute(r => { report = r; called.Set(); }, "rig");
            Assert.True(called.WaitOne(2000));
            Assert.Equal(Failure, report.Status);
            Assert.Equal("rig", report.CallbackObject);
        }
    }
}
