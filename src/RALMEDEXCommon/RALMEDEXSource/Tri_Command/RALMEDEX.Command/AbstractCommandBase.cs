using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using RALMEDEX.DASLib.Communication;

namespace RALMEDEX.DASLib.Command
{
    /// <summary>
    /// The command engine: sends a command packet over the link, gathers the response and reports it,
    /// synchronously (SyncExecute) or to a callback (Execute).
    /// </summary>
    public abstract class AbstractCommandBase
    {
        #region Public Enums and Report
        public enum CommandStatus
        {
            Success,
            Failure
        }

        /// <summary>
        /// Report for commands that make no report of their own.
        /// </summary>
        public class CommandReport : ICommandReport
        {
            public object CallbackObject { get; set; }
            public CommandStatus Status { get; set; }

            public CommandReport(CommandStatus _status, object _cbData)
            {
                Status = _status;
                CallbackObject = _cbData;
            }
        }
        #endregion

        #region Protected Data
        protected CommandPacketBase baseCommand;
        protected CommandPacketBase baseResponse;
        protected bool IsSynchronous;
        protected AutoResetEvent SyncEvent = new AutoResetEvent(false);
        protected object UserCallbackData;
        protected CommandDataBuffer CommandDataBuffer = new CommandDataBuffer();
        protected object _debuglock = new object();
        protected int current_thread_id = -1;   // thread handling a received block, -1 when none
        #endregion

        #region Private Data
        private const int DefaultTimeoutMillisec = 1000;
        private readonly ICommunication Communication;
        private readonly int TimeoutMillisec;
        private Action<ICommandReport> UserCallbackFunction;   // pending callback of Execute, null once called
        #endregion

        #region Constructors
        public AbstractCommandBase(ICommunication sock)
            : this(sock, DefaultTimeoutMillisec)
        {
        }

        public AbstractCommandBase(ICommunication sock, int TimeoutMillisec)
        {
            Communication = sock;
            this.TimeoutMillisec = TimeoutMillisec;
        }
        #endregion

        #region Execution
        /// <summary>
        /// Sends the command and waits up to the timeout for its response.
        /// </summary>
        /// <returns>Success when a whole response was received and handled</returns>
        public CommandStatus SyncExecute()
        {
            IsSynchronous = true;
            SyncEvent.Reset();
            Send();
            bool received = SyncEvent.WaitOne(TimeoutMillisec) && baseResponse != null;
            LogExchange();
            return received ? CommandStatus.Success : CommandStatus.Failure;
        }

        /// <summary>
        /// Sends the command and returns at once; callback gets the command's report once the response
        /// is handled, or a Failure report when the response fails or does not come within the timeout.
        /// </summary>
        public void Execute(Action<ICommandReport> callback, object callbackData)
        {
            Action<ICommandReport> pending = report => callback(report);
            IsSynchronous = false;
            UserCallbackData = callbackData;
            UserCallbackFunction = pending;
            Send();
            Task.Delay(TimeoutMillisec).ContinueWith(t => CallBackOnce(pending, new CommandReport(CommandStatus.Failure, callbackData)));
        }

        private void Send()
        {
            baseResponse = null;
            CommandDataBuffer.Dequeue(true);
            baseCommand.GetNextSequenceNumber();
            baseCommand.ComputeCRCs();
            Communication.Send(baseCommand.ToBytes(), ReceiveBlockOK);
        }
        #endregion

        #region Receiving
        /// <summary>
        /// Accumulates the blocks received until they make a whole response packet, then handles it.
        /// </summary>
        protected virtual CommandReceiveAction ReceiveBlockOK(ICommunicationReport report)
        {
            lock (_debuglock)
            {
                current_thread_id = Thread.CurrentThread.ManagedThreadId;
            }
            try
            {
                CommandDataBuffer.Enqueue(report.Data);
                byte[] queueData = CommandDataBuffer.Dequeue(false);    // peek

                CommandPacketBase.PacketState PacketState = GetCommandPacket().VerifyPacket(queueData);
                switch (PacketState)
                {
                    case CommandPacketBase.PacketState.Complete:
                        baseResponse = GetCommandPacket(queueData);
                        CommandReceiveAction r = WholePackage();
                        if (IsSynchronous)
                        {
                            SyncEvent.Set();
                        }
                        else
                        {
                            WholePackagePost();
                        }
                        return r;
                    case CommandPacketBase.PacketState.Incomplete:
                        return DataTooShort(queueData);
                    case CommandPacketBase.PacketState.Failed:
                        if (!IsSynchronous)
                        {
                            return DataUnknown(report);
                        }
                        SyncEvent.Set();
                        return CommandReceiveAction.Done;
                    default:
                        throw new ApplicationException(string.Format(DASResource.Strings.Slice_CommandBase_ReceiveBlockOK_Err1, PacketState));
                }
            }
            finally
            {
                lock (_debuglock)
                {
                    current_thread_id = -1;
                }
            }
        }

        /// <summary>
        /// Handles a whole response packet.
        /// </summary>
        protected virtual CommandReceiveAction WholePackage()
        {
            return CommandReceiveAction.Done;
        }

        /// <summary>
        /// Reports a handled response to the caller of Execute.
        /// </summary>
        protected virtual CommandReceiveAction WholePackagePost()
        {
            return UserCallback(new CommandReport(CommandStatus.Success, UserCallbackData));
        }

        protected CommandReceiveAction DataTooShort(byte[] data)
        {
            return CommandReceiveAction.Continue;
        }

        protected CommandReceiveAction DataUnknown(ICommunicationReport report)
        {
            return UserCallback(new CommandReport(CommandStatus.Failure, UserCallbackData));
        }

        /// <summary>
        /// Hands the report to the caller's callback, once an exchange.
        /// </summary>
        protected CommandReceiveAction UserCallback(ICommandReport report)
        {
            CallBackOnce(UserCallbackFunction, report);
            return CommandReceiveAction.Done;
        }

        /// <summary>
        /// Logs the exchange and calls callback, when it is still the pending one.
        /// </summary>
        private void CallBackOnce(Action<ICommandReport> callback, ICommandReport report)
        {
            if (callback != null && Interlocked.CompareExchange(ref UserCallbackFunction, null, callback) == callback)
            {
                LogExchange();
                callback(report);
            }
        }
        #endregion

        #region Logging Support
        public virtual void CommandToString(ref List<List<string>> lines)
        {
            lines.Add(new List<string>() { string.Format("Command: {0}.{1} #{2}", baseCommand.Type, baseCommand.CommandName, baseCommand.SequenceNumber) });
        }

        public virtual void ResponseToString(ref List<List<string>> lines)
        {
            lines.Add(new List<string>() { "Response:" });
        }

        private void LogExchange()
        {
            if (!baseCommand.ShouldLog)
            {
                return;
            }
            List<List<string>> lines = new List<List<string>>();
            CommandToString(ref lines);
            ResponseToString(ref lines);
            foreach (List<string> line in lines)
            {
                Utilities.Logging.APILogger.LogString(string.Join(" ", line));
            }
        }
        #endregion

        #region Packet Conversion
        protected abstract CommandPacketBase GetCommandPacket();
        protected abstract CommandPacketBase GetCommandPacket(byte[] buffer);
        #endregion
    }
}
