/*
 * Queries the device's LED count with the HOW_MANY_LEDS command, stores it when the reply
 * succeeds, and adds it to the text dump of the response.
 */
using System.Collections.Generic;
using RALMEDEX.DASLib.Communication;

namespace RALMEDEX.DASLib.Command.Ribeye
{
    public class QueryNumberOfLEDs : InformationCommands
    {

        /// <summary>
        /// Stays 0 until a successful reply arrives and is not cleared when a later reply fails.
        /// </summary>
        uint _numberOfLEDs;

        protected override Commands _Command
        {
            get { return Commands.QueryNumberOfLEDs; }
        }

        /// <summary>
        /// number of LEDs
        /// </summary>
        public uint NumberOfLEDs
        {
            get { return _numberOfLEDs;}
        }

        #region Private Constants
        const string NumberOfLEDsCommand = "HOW_MANY_LEDS";
        #endregion

        public QueryNumberOfLEDs(ICommunication sock) : base(sock) { InitializeMembers(); }
        public QueryNumberOfLEDs(ICommunication sock, int TimeoutMillisec) : base(sock, TimeoutMillisec) { InitializeMembers(); }

        private void InitializeMembers()
        {
            command.Parameter = new string[1];
            command.SetParameter( 0, NumberOfLEDsCommand);
        }

        protected override CommandReceiveAction WholePackage()
        {
            if (response.Status == CommandPacket.CommandStatus.Success)
            {
                response.GetParameter(1, out _numberOfLEDs);
            }
            return CommandReceiveAction.Done;
        }

        /// <summary>
        /// Callers pass in the shared list of rows, and this override extends it after the base
        /// class has added its own rows.
        /// </summary>
        public override void ResponseToString(ref List<List<string>> lines)
        {
            base.ResponseToString(ref lines);
            // Appended after the base rows, so the count is the last row, held as a single-cell
            // line.
            lines.Add(new List<string>() { string.Format("NumberOfLEDs: {0}", this.NumberOfLEDs) });
        }


    }
}
