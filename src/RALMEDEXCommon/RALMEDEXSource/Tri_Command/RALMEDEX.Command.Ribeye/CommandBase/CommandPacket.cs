using System;
using System.Linq;
using System.Text;
using RALMEDEX.DASLib.Communication;
using System.Globalization;

namespace RALMEDEX.DASLib.Command.Ribeye
{
    /// <summary>
    /// Wire format: ASCII fields, each ending in '#', then the decimal checksum, then CR LF. For
    /// example, {"ERASE"} with checksum C becomes "ERASE#" + C + CR LF.
    /// </summary>
    public class CommandPacket : CommandPacketBase
    {
        public enum CommandType : int
        {
            Reserved = 0,
            Arm,
            Attribute,
            Diagnostics,
            EventData,
            FirmwareUpdate,
            Information,
            QAandUtility,
            Realtime
        }

        #region Packet Data
        /// <summary>
        /// Used only as the minimum length in VerifyPacket. It also keeps the Length - 2 index in
        /// range.
        /// </summary>
        private const int HEADER_SIZE_BYTES = 4;   // size in bytes of the command packet's header
        public string[] Parameter;              // unique parameter list 
        #endregion

        #region Checksum Data
        /// <summary>
        /// A byte, so the sum wraps modulo 256.
        /// </summary>
        private byte Checksum;                  // check sum computed of entire packet (all bytes after the length in message payload)
        /// <summary>
        /// CultureInfo("") is the invariant culture, so floats always use '.' whatever the thread
        /// culture is.
        /// </summary>
        readonly static CultureInfo InvariantCulture = new CultureInfo(""); // specific language settings for conversion, not to be confused with thread's culture
        #endregion

        #region Serial Number Data
        /// <summary>
        /// Shared by all instances. As a ushort it wraps from 65535 back to 0.
        /// </summary>
        static private ushort GlobalSequenceNumber = 0;  // next sequence number available to assign to a command, across all instances
        static private object GlobalSequenceNumberLock = new Object();  // sequence number management lock (only one instance maintains biz logic to maintain GlobalSequenceNumber)
        #endregion

        #region Constructors

        public CommandPacket()
        {
            // for creating outgoing packets.
            Parameter = new string[0];		// Assume no parameters
            this.ShouldLog = true;

        }

        /// <summary>
        /// The number of '#' bytes gives the field count. Text after the last '#' is discarded,
        /// which includes the checksum. For example, "0#Success#57" CR LF parses to
        /// {"0","Success"}. CR and LF are stripped wherever they appear.
        /// </summary>
        public CommandPacket(byte[] Bytes)
        {
            // for deconstructing the incoming packets
            OriginalBytes = Bytes;          // Allocate to base class member for reference        
            this.ShouldLog = true;

            int NumParameters = 0;
            foreach (byte b in Bytes)
            {
                if ('#' == b)
                {
                    NumParameters++;	// Count all field delimiters
                }
            }
            Parameter = new string[NumParameters];		// Declare the right amount of storage to name the parameters

            int ParameterNumber = 0;
            StringBuilder tmp = new StringBuilder();

            foreach (byte b in Bytes)
            {
                if ('#' == b)
                {
                    Parameter[ParameterNumber] = tmp.ToString();		// Assign the value when we get to the next field
                    ParameterNumber++;
                    tmp = new StringBuilder();
                }
                else
                {
                    if ((13 != b) && (10 != b))	// Ignore <return> and "line feed" chars
                    {
                        tmp.Append((char)b);
                    }
                }
            }
        }
        #endregion

        #region Packet Construction and Verification
        /// <summary>
        /// A function to determine packet state after accumulating enough bytes
        /// Inherits and overrides a virtual method from the base class
        /// </summary>
        /// <param name="Bytes"></param>
        /// <returns></returns>
        public override PacketState VerifyPacket(byte[] Bytes)
        {
            //get message

            if (Bytes == null)
            {
                return PacketState.Failed;
            }
            // A reply starting with '?' fails at once, without waiting for CR LF.
            if('?' == Bytes[0])
            {
                return PacketState.Failed;
            }

            if (Bytes.Length < HEADER_SIZE_BYTES)	// Even if we time-out at the end, we won't have enough 
            {										//	bytes to even enter this function, let alone process packet completion
                return PacketState.Incomplete;
            }

            char EOL_char_hi = (char)Bytes[Bytes.Length - 2];
            char EOL_char_lo = (char)Bytes[Bytes.Length - 1];

            // A reply counts as complete only once its last two bytes are CR LF. Until then the
            // caller keeps accumulating.
            if (EOL_char_hi == 13 && EOL_char_lo == 10)
            {
                return PacketState.Complete;
            }
            else
            {
                return PacketState.Incomplete;
            }
        }

        /// <summary>
        /// Description, Convert object to a byte array, ready for transport.
        /// </summary>
        /// <returns></returns>
        public override byte[] ToBytes()
        {
            // first, convert parameters to ASCII byte array (especially numerics).
            // recall that length includes all parameters, plus spacer fields, plus the checksum, plus two character line feed..
            uint length = 0;
            // The length is each parameter plus its '#', then the checksum digits, then 2 for CR
            // LF. For example, "D" with checksum 103 gives 2 + 3 + 2 = 7 bytes.
            foreach (string str in Parameter)
            {
                if (str != null)
                {
                    length += (uint)(str.Length + 1);	// up to two-digit numbers so far, plus a pound sign...
                }
            }
            length += (uint)(Checksum.ToString().Length + 2); // plus a carriage return & line feed

            byte[] b = new byte[length];				// already propagated

            int offset = 0;
            foreach (string p in Parameter)
            {
                // Each char is narrowed to one byte, so only characters below 256 come through
                // unchanged.
                for (int i = 0; i < p.Length; i++)
                {
                    char thischar = p[i];
                    b[offset] = (byte)thischar;
                    offset++;
                }

                b[offset] = (byte)'#';
                offset++;
            }

            string checksumstring = Checksum.ToString();
            for (int i = 0; i < checksumstring.Length; i++)
            {
                char thischar = checksumstring[i];
                b[offset] = (byte)thischar;
                offset++;
            }

            // These are written at fixed end positions; the computed length reserves exactly these
            // two bytes after the checksum.
            b[b.Length - 2] = 13;    // Carriage return
            b[b.Length - 1] = 10;    // Line feed

            // Kept so that CommandToString can log exactly what was sent.
            OriginalBytes = b;                  // Allocate to base class member for reference
            return b;

        }

        /// <summary>
        /// Description, Function to compute checksum of a command packet.
        /// </summary>
        private void ComputeChecksum()
        {
            // The checksum covers every parameter character and each '#', but not the checksum
            // itself or CR LF. ToBytes reads the stored value, so ComputeCRCs must run after the
            // last SetParameter and before ToBytes; otherwise a stale value (initially 0) is sent.
            // For example, a sum of 300 is stored as 44.
            Checksum = 0;

            foreach (string p in Parameter)
            {
                for (int i = 0; i < p.Length; i++)
                {
                    char thischar = p[i];
                    Checksum += (byte)thischar;
                }
                Checksum += (byte)'#';
            }

        }

        /// <summary>
        /// Description, Function to compute CRC of an command packet.
        /// </summary>
        public override void ComputeCRCs()
        {
            ComputeChecksum();
        }

        #endregion



        #region Field Support

        public void GetParameter(int Position, out double Value)
        {
            // TryParse sets Value to 0 on empty or malformed text instead of throwing. A Position
            // outside the array still throws.
            double.TryParse( Parameter[Position], NumberStyles.Float, InvariantCulture, out Value);
        }

        /// <summary>
        /// The integer overloads parse with the current culture; only the float and double
        /// overloads use the invariant culture.
        /// </summary>
        public void GetParameter(int Position, out ulong Value)
        {
            UInt64.TryParse(Parameter[Position], out Value);
        }

        public void GetParameter(int Position, out long Value)
        {
            Int64.TryParse(Parameter[Position], out Value);
        }

        public void GetParameter(int Position, out int Value)
        {
            Int32.TryParse(Parameter[Position], out Value);
        }

        public void GetParameter(int Position, out uint Value)
        {
            UInt32.TryParse(Parameter[Position], out Value);
        }

        public void GetParameter(int Position, out short Value)
        {
            Int16.TryParse(Parameter[Position], out Value);
        }

        public void GetParameter(int Position, out ushort Value)
        {
            UInt16.TryParse(Parameter[Position], out Value);
        }

        public void GetParameter(int Position, out float Value)
        {
            float.TryParse(Parameter[Position], NumberStyles.Float, InvariantCulture, out Value);
        }

        public void GetParameter(int Position, out string Value)
        {
            Value = Parameter[Position];
        }
        // SETTERS 
        public void SetParameter(int Position, double Value)
        {
            // Invariant formatting keeps '.' as the decimal separator on the wire.
            Parameter[Position] = Value.ToString(InvariantCulture);
        }

        public void SetParameter(int Position, long Value)
        {
            Parameter[Position] = Value.ToString();
        }

        public void SetParameter(int Position, ulong Value)
        {
            Parameter[Position] = Value.ToString();
        }

        public void SetParameter(int Position, Int32 Value)
        {
            Parameter[Position] = Value.ToString();
        }

        public void SetParameter(int Position, UInt32 Value)
        {
            Parameter[Position] = Value.ToString();
        }

        public void SetParameter(int Position, Int16 Value)
        {
            Parameter[Position] = Value.ToString();
        }

        public void SetParameter(int Position, UInt16 Value)
        {
            Parameter[Position] = Value.ToString();
        }

        public void SetParameter(int Position, float Value)
        {
            Parameter[Position] = Value.ToString(InvariantCulture);
        }

        public void SetParameter(int Position, string Value)
        {
            Parameter[Position] = Value;
        }
        #endregion
    
        public override object ConvertByteToCommandType(byte b)
        {
            // Any byte is cast, including values with no named member.
            return (CommandType)b;
        }

        public override void GetNextSequenceNumber()
        {
            // The lock gives concurrent packets distinct numbers. Read-then-increment must stay
            // inside it.
            lock (GlobalSequenceNumberLock)
            {
                SequenceNumber = GlobalSequenceNumber;
                GlobalSequenceNumber++;
            }
         }

    }
}
