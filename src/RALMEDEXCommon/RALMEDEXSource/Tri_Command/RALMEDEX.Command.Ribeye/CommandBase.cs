/*
 * Ribeye-specific layer over AbstractCommandBase. It exposes the base's generic command and
 * response packets as CommandPacket and creates a fresh outgoing packet in each constructor. The
 * GetCommandPacket factories make the base build CommandPacket objects. It also adds text dumps of
 * the sent and received bytes to the log line lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using RALMEDEX.DASLib.Communication;

namespace RALMEDEX.DASLib.Command.Ribeye
{
    public abstract class CommandBase : AbstractCommandBase
    {
        #region Command and Response Data Packets
        /// <summary>
        /// Uses an "as" cast, so this returns null if baseCommand holds a packet that is not a
        /// CommandPacket.
        /// </summary>
        protected CommandPacket command
        {
            get
            {
                return baseCommand as CommandPacket;
            }
            set
            {
                baseCommand = value;
            }
        }
        /// <summary>
        /// Derived WholePackage methods read this after the base stores a received packet. A
        /// DownloadPacket also passes the cast because it derives from CommandPacket.
        /// </summary>
        protected CommandPacket response
        {
            get
            {
                return baseResponse as CommandPacket;
            }
            set
            {
                baseResponse = value;
            }
        }
        #endregion  

        #region Constructor
        /// <summary>
        /// Local constructor
        /// </summary>
        public CommandBase(ICommunication sock)
            : base(sock)
        {
            // The packet must exist before derived constructors run, because ArmCommands and its
            // subclasses set Type, the command and Parameter on it right away.
            command = new CommandPacket();
        }

        public CommandBase(ICommunication sock, int TimeoutMillisec)
            : base(sock, TimeoutMillisec)
        {
            command = new CommandPacket();
        }
        #endregion

        #region Derived Logging Support
        /// <summary>
        /// Appends one line holding the whole outgoing packet as characters, with carriage return
        /// (13) and line feed (10) bytes dropped. For example, the bytes of "S#118\r\n" are logged
        /// as "S#118".
        /// </summary>
        public override void CommandToString(ref List<List<string>> lines)
        {
            base.CommandToString(ref lines);

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < command.OriginalBytes.Length; i++)
            {
                if ((command.OriginalBytes[i] != 10) && (command.OriginalBytes[i] != 13))
                {
                    sb.AppendFormat("{0}", (char)(command.OriginalBytes[i]));
                }
            }

            List<string> line = new List<string>();
            line.Add(sb.ToString());
            lines.Add(line);
        }


        public override void ResponseToString(ref List<List<string>> lines)
        {
            base.ResponseToString(ref lines);

            // A missing response or one without bytes is logged as a placeholder line instead of
            // being dumped.
            if (response == null || response.OriginalBytes == null)
            {
                List<string> line = new List<string>();
                line.Add("Empty response!");
                lines.Add(line);
                return;
            }

            StringBuilder sb = new StringBuilder();
            // Only the first 30 bytes are shown, so a large DownloadPacket response adds at most
            // 30 characters to the log.
            for (int i = 0; i < Math.Min(30, response.OriginalBytes.Length); i++)
            {
                if ((response.OriginalBytes[i] != 10) && (response.OriginalBytes[i] != 13))
                {
                    sb.AppendFormat("{0}", (char)(response.OriginalBytes[i]));
                }
            }

            List<string> responseLine = new List<string>();
            responseLine.Add(sb.ToString());
            lines.Add(responseLine);
        }
        #endregion

        /// <summary>
        /// Derived from AbstractComandBase. Ensures we instantiate the right conversion object
        /// </summary>
        /// <returns>A CommandPacket object</returns>
        protected override CommandPacketBase GetCommandPacket()
        {
            return new CommandPacket();
        }

        /// <summary>
        /// Derived from AbstractCommandBase. Ensures we instantiate the right conversion object
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns>An initialized CommandPacket object</returns>
        protected override CommandPacketBase GetCommandPacket(byte[] buffer)
        {
            return new CommandPacket(buffer);
        }

    }
}
