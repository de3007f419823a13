/*
 * Base class for diagnostics-type commands: each constructor marks the outgoing packet as a
 * Diagnostics command and stamps it with the subclass's command code and name, then the subclass
 * constructor fills in its parameters.
 */
using System;
using RALMEDEX.DASLib.Communication;

namespace RALMEDEX.DASLib.Command.Ribeye
{
    public abstract class DiagnosticsCommands : CommandBase
    {
        #region Protected Enums

        /// <summary>
        /// Each value is cast to byte to form the wire command code, so QueryCurrentPositions is
        /// sent as 1.
        /// </summary>
        protected enum Commands : int
        {
            Reserved = 0,
            QueryCurrentPositions
        }

        #endregion

        #region Abstract Members

        abstract protected Commands _Command
        {
            get;
        }

        #endregion

        #region Constructor

        protected DiagnosticsCommands(ICommunication sock)
            : base(sock)
        {
            command.Type = CommandPacket.CommandType.Diagnostics;
            command.SetCommand((byte)this._Command, this._Command.ToString());
        }

        protected DiagnosticsCommands(ICommunication sock, int TimeoutMillisec)
            : base(sock, TimeoutMillisec)
        {
            command.Type = CommandPacket.CommandType.Diagnostics;
            command.SetCommand((byte)this._Command, this._Command.ToString());
        }

        #endregion
    }
}
