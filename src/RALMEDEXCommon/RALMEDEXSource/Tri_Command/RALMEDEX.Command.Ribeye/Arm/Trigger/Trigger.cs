using RALMEDEX.DASLib.Communication;

namespace RALMEDEX.DASLib.Command.Ribeye
{
    /// <summary>
    /// Description, Trigger the sensor and record data. If the unit is not armed, this command is dropped and ignored.
    /// -- No Parameters
    /// </summary>
    public class Trigger : ArmCommands
    {
        #region Private Constants
        private const string TriggerCommand = "T";
        #endregion

        #region Base Class Defines
        protected override Commands _Command
        {
            get { return Commands.Trigger; }
        }
        #endregion

        #region Constructors
        public Trigger(ICommunication sock) : base(sock) { InitializeMembers(); }
        public Trigger(ICommunication sock, int TimeoutMillisec) : base(sock, TimeoutMillisec) { InitializeMembers(); }

        // Common initializations for constructors.
        private void InitializeMembers()
        {
            // TRIGGER command has no response packet parameters
            command.Parameter = new string[1];
            command.SetParameter(0, TriggerCommand);
        }
        #endregion

    }
}
