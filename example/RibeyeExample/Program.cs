/*
 * Runs a Ribeye device through a sequence of commands: queries, preparation, arm and trigger,
 * status polling, disarm, a data query and a download. Each command runs synchronously through
 * Run, which prints its status and folds it into AllSucceeded. The process exit code is therefore
 * 0 only when every command returned Success.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;

using RALMEDEX.DASLib.Command;
using RALMEDEX.DASLib.Command.Ribeye;
using RALMEDEX.Stubs;

namespace RALMEDEX.Examples
{
    /// <summary>
    /// A test rig's run of the Ribeye commands, against the stand-in sensor.
    /// </summary>
    public class Program
    {
        /// <summary>
        /// Starts true and is only ever ANDed, so a single Failure anywhere keeps it false for the
        /// rest of the run.
        /// </summary>
        private static bool AllSucceeded = true;

        /// <summary>
        /// Runs the command and prints its status.
        /// </summary>
        private static void Run(string name, AbstractCommandBase command)
        {
            // SyncExecute blocks until a whole response is handled, or until the command's timeout
            // runs out, which gives Failure.
            AbstractCommandBase.CommandStatus status = command.SyncExecute();
            AllSucceeded &= status == AbstractCommandBase.CommandStatus.Success;
            Console.WriteLine("{0}: {1}", name, status);
        }

        public static int Main()
        {
            RibeyeDevice sensor = new RibeyeDevice("RB-0042", new float[] { 12.5f, -3.25f, 40f, 7.75f }, 100);
            // APILogger writes through Trace.WriteLine, so adding this listener before the first
            // command makes logged exchanges appear on the console.
            Trace.Listeners.Add(new ConsoleTraceListener());

            QuerySerialNumber serialNumber = new QuerySerialNumber(sensor);
            Run("QuerySerialNumber", serialNumber);
            Console.WriteLine("  SerialNumber: {0}", serialNumber.SerialNumber);

            QueryNumberOfLEDs numberOfLEDs = new QueryNumberOfLEDs(sensor);
            Run("QueryNumberOfLEDs", numberOfLEDs);
            Console.WriteLine("  NumberOfLEDs: {0}", numberOfLEDs.NumberOfLEDs);

            QueryCurrentPositions positions = new QueryCurrentPositions(sensor);
            Run("QueryCurrentPositions", positions);
            Console.WriteLine("  {0} positions: {1}", positions.NumberOfChannels, string.Join(", ", positions.Positions));

            Run("PrepareForDataCollection", new PrepareForDataCollection(sensor));

            Arm arm = new Arm(sensor);
            arm.TStopMS = 200;
            arm.TPostMS = 400;
            Run("Arm", arm);
            Run("Trigger", new Trigger(sensor));

            QueryArmAndTriggerStatus status = new QueryArmAndTriggerStatus(sensor);
            // The sleep comes before each query, so even the first poll waits 50 ms; polling
            // continues as long as the last query reports IsTriggered.
            do
            {
                Thread.Sleep(50);
                // The same command object is reused, since each SyncExecute clears the previous
                // response before sending.
                Run("QueryArmAndTriggerStatus", status);
                Console.WriteLine("  IsArmed: {0}, IsRecording: {1}, IsTriggered: {2}", status.IsArmed, status.IsRecording, status.IsTriggered);
            }
            while (status.IsTriggered);

            Run("Disarm", new Disarm(sensor));

            QueryDataAvailable dataAvailable = new QueryDataAvailable(sensor);
            Run("QueryDataAvailable", dataAvailable);
            Console.WriteLine("  PreTriggerMS: {0}, PostTriggerMS: {1}, TotalMS: {2}", dataAvailable.PreTriggerMS, dataAvailable.PostTriggerMS, dataAvailable.TotalMS);

            DownloadTestData download = new DownloadTestData(sensor);
            download.StartTimeMS = -20;
            download.StopTimeMS = 20;
            Run("DownloadTestData", download);
            Console.WriteLine("  NumberOfChannels: {0}", download.NumberOfChannels);
            for (int channel = 0; channel < download.NumberOfChannels; channel++)
            {
                short[] samples;
                download.GetChannelData(channel, out samples);
                // Take(5) prints at most the first five samples of each channel.
                Console.WriteLine("  channel {0}: {1} ...", channel, string.Join(", ", samples.Take(5)));
            }

            return AllSucceeded ? 0 : 1;
        }
    }
}
