using System;
using RALMEDEX.DASLib.Communication;

namespace RALMEDEX.DASLib.Command.Ribeye
{
    /// <summary>
    /// Arm the sensor, start recording with trigger
    /// </summary>
    public class Arm : ArmCommands
    {
        #region Private Constants
        private const string ArmCommand = "ARM";
        #endregion

        #region Base Class Defines
        protected override Commands _Command
        {
            get { return Commands.Arm; }
        }
        #endregion

        #region Constructors
        public Arm(ICommunication sock) : base(sock) { InitializeMembers(); }
        public Arm(ICommunication sock, int TimeoutMillisec) : base(sock, TimeoutMillisec) { InitializeMembers(); }

        /// <summary>
        /// Common inializations for constructors.
        /// </summary>
        private void InitializeMembers()
        {
            command.Parameter = new string[3];
            command.SetParameter(0, ArmCommand);
        }
        #endregion

        #region Properties
        /// <summary>
        /// postTriggerTime_MS
        /// Command will wait to return back to caller until device has finalized TPostMS Post Trigger recording. Time out should be set 2-3x this value.
        /// String representation of an unsigned 32-bit integer, encoded 0 to 4294967295 (232 –1 or 0xFFFFFFFF) 
        /// </summary>
        public uint TStopMS
        {
            set { command.SetParameter(1, value); }
        }

        /// <summary>
        /// triggerHoldoff_MS
        /// Trigger Post Record Time Minimum. i.e. A 100ms trigger cannot be started again until this much post record time has elapsed. Typically 2x of pre+post record time. If you want to reliably get equal spacing and dont need to know exact event time, use this.
        /// String representation of an unsigned 32-bit integer, encoded 0 to 4294967295 (232 –1 or 0xFFFFFFFF 
        /// </summary>
        public uint TPostMS
        {
            set { command.SetParameter(2, value); }
        }

        #endregion
    }
}
