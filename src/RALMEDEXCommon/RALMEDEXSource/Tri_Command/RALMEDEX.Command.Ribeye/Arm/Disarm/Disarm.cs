using RALMEDEX.DASLib.Communication;

namespace RALMEDEX.DASLib.Command.Ribeye
{
    /// <summary>
    /// Description, Stop current data collection.
    /// Command will wait for informal disarm confirmation when this function is issued. Suggested timeout is 100ms.
    /// </summary>
    public class Disarm : ArmCommands
    {
        #region Private Constants
        private const string DisarmCommand = "D";
        #endregion

        #region Base Class Defines
        protected override Commands _Command
        {
            get { return Commands.Disarm; }
        }
        #endregion

        #region Constructors
        public Disarm(ICommunication sock)
            : base(sock)
        {
            // DISARM command has no response packet parameters
            command.Parameter = new string[1];
            // Parameter must be sized before SetParameter, which writes by index. "D" is the only
            // field ahead of the checksum, so the packet reads "D#103" plus CR LF ('D' 68 + '#' 35
            // = 103).
            command.SetParameter(0, DisarmCommand);
        }

        public Disarm(ICommunication sock, int TimeoutMillisec)
            : base(sock, TimeoutMillisec)
        {
            // DISARM command has no response packet parameters
            command.Parameter = new string[1];
            command.SetParameter(0, DisarmCommand);
        }
        #endregion
    }
}
