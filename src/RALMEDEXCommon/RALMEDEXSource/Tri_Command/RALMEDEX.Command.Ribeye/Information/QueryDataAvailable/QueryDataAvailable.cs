/*
 * Asks the device how much recorded time it holds around a trigger: the constructor sets the
 * single DUMPINFO parameter, and once a complete reply arrives, WholePackage reads the pre- and
 * post-trigger times into fields that the read-only properties expose.
 */
using System;
using RALMEDEX.DASLib.Communication;

namespace RALMEDEX.DASLib.Command.Ribeye
{
    /// <summary>
    /// Description, Query the length of data available for the sensor.
    /// </summary>
    public class QueryDataAvailable : InformationCommands
    { 
        #region Public Data
        /// <summary>
        /// All three stay 0 until a successful reply arrives, and they keep their last values if a
        /// later reply fails.
        /// </summary>
        private float _totalMS;
        private float _preTriggerMS;
        private float _postTriggerMS;
        #endregion

        #region Private Constants
        const string DumpInfoCommand = "DUMPINFO";
        #endregion

        #region Base Class Defines
        protected override Commands _Command
        {
            get { return Commands.QueryDataAvailable; }
        }
        #endregion

        #region Public Derivations and Additions
        /// <summary>
        /// Total recording time on device in milliseconds.
        /// </summary>
        public float TotalMS
        {
            get
            {
                return _totalMS;
            }
        }

        /// <summary>
        /// Recording time before a trigger (milliseconds)
        /// </summary>
        public float PreTriggerMS
        {
            get
            {
                return _preTriggerMS;
            }
        }

        /// <summary>
        /// Recording time after a trigger (milliseconds)
        /// </summary>
        public float PostTriggerMS { get { return _postTriggerMS; } }
        #endregion

        #region Constructors
        public QueryDataAvailable(ICommunication sock) : base(sock) { InitializeMembers(); }
        public QueryDataAvailable(ICommunication sock, int TimeoutMillisec) : base(sock, TimeoutMillisec) {	InitializeMembers(); }

        private void InitializeMembers()
        {
            command.Parameter = new string[1];

            command.SetParameter( 0, DumpInfoCommand);
        }
        #endregion

        protected override CommandReceiveAction WholePackage()
        {
            if (response.Status == CommandPacket.CommandStatus.Success)
            {
                int preTrigMS;
                response.GetParameter(1, out preTrigMS);
                // The pre-trigger time arrives as an int and is stored as its magnitude, so a
                // reply of -500 gives 500; a value of int.MinValue would make Math.Abs throw
                // OverflowException.
                _preTriggerMS = Math.Abs(preTrigMS);
                response.GetParameter(2, out _postTriggerMS);
                // The total is the sum of both windows, so pre -500 and post 1000 give 1500.
                _totalMS = _postTriggerMS + _preTriggerMS;
            }
            return CommandReceiveAction.Done;
        }
    }
}
