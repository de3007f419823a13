/*
 * Base class for information queries: its constructors tag the packet as Information and set its
 * command code and name from the subclass's _Command before the subclass constructor runs.
 */
using System;
using RALMEDEX.DASLib.Communication;

namespace RALMEDEX.DASLib.Command.Ribeye
{
    public abstract class InformationCommands : CommandBase
    {
        #region Protected Enums

        /// <summary>
        /// Each value is cast to byte to form the command code, so QuerySerialNumber is sent as 3.
        /// </summary>
        protected enum Commands : int
        {
            Reserved = 0,
            QueryNumberOfLEDs,
            QueryDataAvailable,
            QuerySerialNumber
        }

        #endregion

        #region Abstract Members

        /// <summary>
        /// Read from the base constructor, before any subclass field initializers or constructor
        /// bodies have run, so an override must return a constant.
        /// </summary>
        abstract protected Commands _Command
        {
            get;
        }

        #endregion

        #region Constructor

        protected InformationCommands(ICommunication sock)
            : base(sock)
        {
            command.Type = CommandPacket.CommandType.Information;
            command.SetCommand((byte)this._Command, this._Command.ToString());
        }

        protected InformationCommands(ICommunication sock, int TimeoutMillisec)
            : base(sock, TimeoutMillisec)
        {
            command.Type = CommandPacket.CommandType.Information;
            command.SetCommand((byte)this._Command, this._Command.ToString());
        }

        #endregion
    }
}
