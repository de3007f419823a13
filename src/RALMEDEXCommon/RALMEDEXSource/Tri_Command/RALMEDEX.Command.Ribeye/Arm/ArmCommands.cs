/*
 * Abstract base for the arm-family device commands. Each subclass picks its command through the
 * abstract _Command property, and both constructors mark the outgoing packet as an Arm-type
 * command and store that enum's byte value and name. The override is read while this base
 * constructor runs, before the subclass constructor body, so it must not depend on fields set
 * there.
 */
using System;

using RALMEDEX.DASLib.Command;
using RALMEDEX.DASLib.Communication;

namespace RALMEDEX.DASLib.Command.Ribeye
{
    public abstract class ArmCommands : CommandBase
    {
        #region Protected Enums
        /// <summary>
        /// The numbering starts at Reserved = 0, so Arm is 1 and Trigger is 6; these values are
        /// cast to byte by SetCommand.
        /// </summary>
        protected enum Commands : int
        {
            Reserved = 0,
            Arm,
            Disarm,
            QueryArmAndTriggerStatus,
            PrepareForDataCollection,
            DownloadTestData,
            Trigger
        }
        #endregion

        #region Abstract Members
        abstract protected Commands _Command
        {
            get;
        }
        #endregion

        #region Constructor
        protected ArmCommands(ICommunication sock)
            : base(sock)
        {
            command.Type = CommandPacket.CommandType.Arm;
            command.SetCommand((byte)this._Command, this._Command.ToString());
        }

        protected ArmCommands(ICommunication sock, int TimeoutMillisec)
            : base(sock, TimeoutMillisec)
        {
            command.Type = CommandPacket.CommandType.Arm;
            command.SetCommand((byte)this._Command, this._Command.ToString());
        }
        #endregion
    }
}
