using RALMEDEX.DASLib.Communication;

namespace RALMEDEX.DASLib.Command.Ribeye
{
    /// <summary>
    /// Description, Erases stored data in preparation for new data collection. Has no other effect on system arm state. Whether a device can erase or not is dependent on the state of current test. Usually you wont have to issue this command at all. Poll Query Device Ready Command to determine when you can issue an Arm command.This command only clears stored data on the device.Application software will cache test data.No parameters required.
    /// Sensor Responses
    /// 
    /// Errors (if any) return:
    /// #status_code#'PFD_return_parameter' status_code==Success.return_parameter==Success.Preparing for data collection. PFD return parameter always 'Success'.
    /// #status_code#'PFD_return_parameter' status_code==Busy. Unit not currently allowing memory to be erased. Check state with the SCommand.
    /// Examples:
    /// commandstring = "PFD"
    /// #0#Ready: Unit currently recording data. Make sure to issue DisarmCommand command.
    /// #0#Success: Ready for data collection.
    /// #1#Busy: Unit not currently allowing memory to be erased. Check state with the SCommand.
    /// </summary>
    public class PrepareForDataCollection : ArmCommands
    {
        #region Base Class Defines
        protected override Commands _Command
        {
            get { return Commands.PrepareForDataCollection; }
        }
        #endregion

        #region Private Constants
        /// <summary>
        /// Field initializers run before the base constructor, so this value is already set when
        /// InitializeMembers runs.
        /// </summary>
        readonly string EraseCommand = "ERASE";
        #endregion

        #region Constructors
        public PrepareForDataCollection(ICommunication sock)
            : base(sock)
        {
            InitializeMembers();
        }

        public PrepareForDataCollection(ICommunication sock, int TimeoutMillisec)
            : base(sock, TimeoutMillisec)
        {
            InitializeMembers();
        }

        /// <summary>
        /// Both constructors share this, so the ERASE request is the same whatever timeout is
        /// chosen.
        /// </summary>
        private void InitializeMembers()
        {
            command.Parameter = new string[1];
            // ERASE is the only field; the command type and id were already set by the ArmCommands
            // constructor.
            command.SetParameter(0, EraseCommand);
        }
        #endregion

    }
}
