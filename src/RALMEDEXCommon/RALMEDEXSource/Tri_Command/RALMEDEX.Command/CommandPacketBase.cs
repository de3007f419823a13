using System;

namespace RALMEDEX.DASLib.Command
{
    /// <summary>
    /// A packet of a sensor's protocol: the command sent, or the response received.
    /// </summary>
    public abstract class CommandPacketBase
    {
        #region Enums
        public enum PacketState
        {
            Incomplete,
            Complete,
            Failed
        }

        public enum CommandStatus
        {
            Success,
            Failure
        }

        public static string[] StatusLabels = Enum.GetNames(typeof(CommandStatus));   // indexed by CommandStatus
        #endregion

        #region Packet Data
        public object Type;                     // command group, such as CommandPacket.CommandType.Arm
        public byte Command;                    // command within its group
        public string CommandName;
        public byte[] OriginalBytes;            // bytes sent or received
        public bool ShouldLog;
        public ushort SequenceNumber;
        public CommandStatus Status = CommandStatus.Success;
        #endregion

        public void SetCommand(byte command, string commandName)
        {
            Command = command;
            CommandName = commandName;
        }

        #region Abstract Members
        public abstract PacketState VerifyPacket(byte[] Bytes);
        public abstract byte[] ToBytes();
        public abstract void ComputeCRCs();
        public abstract object ConvertByteToCommandType(byte b);
        public abstract void GetNextSequenceNumber();
        #endregion
    }
}
