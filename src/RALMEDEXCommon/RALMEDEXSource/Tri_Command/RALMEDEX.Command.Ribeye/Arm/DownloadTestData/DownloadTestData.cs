using System;
using System.Linq;
using RALMEDEX.DASLib.Communication;

namespace RALMEDEX.DASLib.Command.Ribeye
{
    /// <summary>
    /// Download Test Data object.
    /// </summary>
    public class DownloadTestData : ArmCommands
    {
        #region Destructive Public Report Data Structures
        #region Query Event Data Report Object
        public class QueryEventDataReport : ICommandReport
        {
            public object CallbackObject { get; set; }
            public CommandStatus Status { get; set; }
            public Int16[][] data { get; set; }
            
            public QueryEventDataReport(CommandStatus _status, object _cbData)
            {
                Status = _status;
                CallbackObject = _cbData;
            }


        }
        #endregion
        #endregion

        #region Public Data
        // source data
        ushort[] _Data;
        uint _NumberOfChannels;
        #endregion

        #region Private Data
        int ExpectedNumberOfSamples;
        uint BytesExpected;                 // Number of bytes expected in packet, calculated

        #endregion

        #region Base Class Defines
        protected override Commands _Command
        {
            get { return Commands.DownloadTestData; }
        }
        #endregion


        #region Private Constants
        readonly string DownloadCommand = "DUMPBIN";
        #endregion

        #region Constructors
        public DownloadTestData(ICommunication sock)
            : base(sock)
        {
            InitializeMembers();
        }

        public DownloadTestData(ICommunication sock, int TimeoutMillisec)
            : base(sock, TimeoutMillisec)
        {
            InitializeMembers();
        }

        private void InitializeMembers()
        {
            command.Parameter = new string[3];
            command.SetParameter(0, DownloadCommand);
            BytesExpected = 0;
        }
        #endregion

        #region Public Derivations and Additions
        public ushort[] Data
        {
            get { return _Data; }
        }

        /// <summary>
        /// Description, Sets the start offset in the DataBuffer.
        /// Sensor Responses
        /// </summary>
        /// <param name="value">
        /// Offset in the buffer, as specified as time in milliseconds (ms) from start of trigger event.
        /// String representation of an unsigned 32-bit integer, encoded 0 to 3599000 (equivalent to 399.99s depending on sample rate) 
        /// </param>
        public int StartTimeMS
        {
            set { command.SetParameter(1, value); }
        }

        /// <summary>
        /// Description, Sets the end offset in the DataBuffer.
        /// Sensor Responses
        /// </summary>
        /// <param name="value">
        /// Offset in the buffer, as specified as time in milliseconds (ms) from start of trigger event.
        /// String representation of an unsigned 32-bit integer, encoded 0 to 3599000 (equivalent to 399.99s depending on sample rate) 
        /// </param>
        public int StopTimeMS
        {
            set { command.SetParameter(2, value); }
        }

        /// <summary>
        /// Description, Gets the number of simultaneous data channels.
        /// </summary>
        /// <value>
        /// Number of simultaneous sample channels per buffer.
        /// 8
        /// </value>
        public uint NumberOfChannels
        {
            get { return _NumberOfChannels; }
        }

        /// <summary>
        /// Processes the buffer on an incremental basis.  We parse the header
        /// information until we have received enough info.  Then, we copy the data.  This is faster on the machine than
        /// dynamically allocating buffers on the UI machine to hold the data sample.
        ///	This function is required to complete the requirements of a CommandBase-derived
        ///	query command. Is is inherited from the base class abstract definition.
        /// </summary>
        /// <param name="report"></param>
        /// <returns></returns>
        protected override CommandReceiveAction ReceiveBlockOK(ICommunicationReport report)
        {
            lock(_debuglock)    // get monitor on CommandBase
            {
                current_thread_id = System.Threading.Thread.CurrentThread.ManagedThreadId;
            }
            // The received data is kept in the buffer until we've determined
            // that we're done. To wit, we add, peek and dequeue until we either get the right
            // answer or have been overrun with too much stuff in the buffer.
            CommandDataBuffer.Enqueue(report.Data);     // add to thread-safe buffer

            // query based on what we've accumulated thus far
            byte[] queueData = CommandDataBuffer.Dequeue(false);    // peek - do not destroy object

            CommandPacketBase.PacketState PacketState = DownloadPacket.VerifyPacket(queueData, ref BytesExpected);

            switch (PacketState)
            {
                case CommandPacketBase.PacketState.Complete:    // received a whole packet
                    response = new DownloadPacket(queueData);        // response member now contains an object
                    CommandReceiveAction r = this.WholePackage();   // based on packet data, do something
                    if (IsSynchronous == true)
                    {
                        lock (_debuglock)    // get monitor on CommandBase
                        {
                            current_thread_id = -1;
                        }
                        SyncEvent.Set();
                    }
                    else
                    {
                        this.WholePackagePost();
                        lock (_debuglock)    // get monitor on CommandBase
                        {
                            current_thread_id = -1;
                        }
                    }

                    return r;
                case CommandPacketBase.PacketState.Incomplete:  // continue at some later date
                    lock (_debuglock)    // get monitor on CommandBase
                    {
                        current_thread_id = -1;
                    }
                    return DataTooShort(queueData);
                case CommandPacketBase.PacketState.Failed:
                    if (IsSynchronous == false)
                    {
                        lock (_debuglock)    // get monitor on CommandBase
                        {
                            current_thread_id = -1;
                        }
                        return DataUnknown(report);
                    }
                    else
                    {
                        SyncEvent.Set();
                        return CommandReceiveAction.Done;
                    }
                default:
                    lock (_debuglock)    // get monitor on CommandBase
                    {
                        current_thread_id = -1;
                    }
                    throw new System.ApplicationException(string.Format(DASLib.DASResource.Strings.Slice_CommandBase_ReceiveBlockOK_Err1, PacketState));
            }
        }

        protected override CommandReceiveAction WholePackagePost()
        {
            QueryEventDataReport report;
            CommandBase.CommandStatus commandStatus = CommandBase.CommandStatus.Success;

            if (response.Status != CommandPacket.CommandStatus.Success)
            {
                int commandError = (int)response.Status;    // upcast from CommandStatus enum to an integer type suitable for indexing into errors array
                Utilities.Logging.APILogger.LogString("QueryEventData.WholePackagePost: reporting failure, status==" + CommandPacketBase.StatusLabels[commandError] + " (0x" + commandError.ToString("X") + ")");
                commandStatus = CommandBase.CommandStatus.Failure;
            }
            report = new QueryEventDataReport(commandStatus, this.UserCallbackData);
            report.data = new short[_NumberOfChannels][];
            for (int channel = 0; channel < _NumberOfChannels; channel++)
            {
                GetChannelData(channel, out report.data[channel]);
            }
            return base.UserCallback(report);
        }

        public void GetChannelData(int channel, out Int16[] signedADC)
        {
            if (channel < 0 || channel >= _NumberOfChannels)
            {
                throw new System.ApplicationException(RALMEDEX.DASLib.DASResource.Strings.QueryEventData_GetChannelData_Err1);
            }

            // recognize that data is interposed signed ADC counts
            Int16[] adccount = new Int16[ExpectedNumberOfSamples];

            for (int i = 0; i < adccount.Length; i++)
            {
                adccount[i] = (short)_Data[i * _NumberOfChannels + channel];
            }
            signedADC = adccount;
        }

        /// <summary>
        /// This function is required to complete the requirements of a CommandBase-
        /// derived query command. Is is inherited from the base class abstract definition.
        /// </summary>
        /// <returns></returns>
        protected override CommandReceiveAction WholePackage()
        {
            if (response.Status != CommandPacketBase.CommandStatus.Success)
            {
                return CommandReceiveAction.Done;
            }

            response.GetParameter(1, out _NumberOfChannels);
            response.GetParameter(2, out ExpectedNumberOfSamples);
            // recognize that data is interposed signed ADC counts
            _Data = new ushort[ExpectedNumberOfSamples * _NumberOfChannels];
            byte[] packetdata = (response as DownloadPacket).Data;

            for (int i = 0; i < ExpectedNumberOfSamples * _NumberOfChannels; i++)
            {
                _Data[i] = (ushort)(packetdata[2 * i + i / _NumberOfChannels] + (packetdata[2 * i + 1 + i / _NumberOfChannels] << 8));
            }
            
            return CommandReceiveAction.Done;
        }
        #endregion
    }
}
