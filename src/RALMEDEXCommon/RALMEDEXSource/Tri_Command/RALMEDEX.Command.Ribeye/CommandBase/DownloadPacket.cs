using System;
using System.Linq;
using System.Text;
using RALMEDEX.DASLib.Communication;

namespace RALMEDEX.DASLib.Command.Ribeye
{
    /// <summary>
    /// Format: '#'-terminated ASCII header fields up to CR LF, followed by raw binary sample data.
    /// </summary>
    public class DownloadPacket : CommandPacket
    {
        public byte[] Data;

        /// <summary>
        /// Creation of a sample data packet. DownloadPacket is an application of CommandPackets, since it uses
        /// the standard CommandPackets structure with regards to command packet header fields.
        /// </summary>
        /// <param name="Bytes"></param>
        public DownloadPacket(byte[] Bytes)	// Deconstructs an incoming packet
        {
            OriginalBytes = Bytes;			// Allocate to base class member for reference        

            this.ShouldLog = true;

            int NumParameters = 0;
            // Counting stops at the first CR, so '#' bytes inside the binary data are not taken as
            // fields.
            foreach (byte b in Bytes)
            {
                if ('#' == b)
                {
                    NumParameters++;	// Count all field delimiters
                }
                if (13 == b)
                {
                    break;
                }
            }
            Parameter = new string[NumParameters];		// Declare the right amount of storage to name the parameters

            int ParameterNumber = 0;
            StringBuilder tmp = new StringBuilder();
            uint i = 0;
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
                    // The CR before this LF is appended to tmp but discarded, since no '#' follows
                    // it.
                    if (10 == b)	// header ends at the "line feed" char
                    {
                        break;
                    }
                    tmp.Append((char)b);
                }
                i++;
            }
            // i stops on the LF; adding 1 skips it so Data starts right after the header. For
            // "DL#4#2#" CR LF, the LF is at index 8, so Data begins at 9.
            i += 1;
            Data = new byte[Bytes.Length - i];
            System.Array.Copy(Bytes, i, Data, 0, Bytes.Length - i);
        }

        /// <summary>
        /// A function to determine packet state after accumulating enough bytes
        /// Inherits and overrides a virtual method from the base class
        /// </summary>
        /// <param name="Bytes"></param>
        /// <returns></returns>
        static public CommandPacketBase.PacketState VerifyPacket(byte[] Bytes, ref uint BytesExpected)
        {
            //get message
            if (Bytes == null)
            {
                return PacketState.Failed;
            }

            // Zero means the header has not been read yet. The caller passes the same variable on
            // each call, so the header is parsed only once.
            if (BytesExpected == 0)
            {
                // Exactly three header fields are expected. A fourth '#' before the line end
                // overruns the array, and the catch turns that into Failed.
                string[] payloadFields = new string[3];
                uint payloadFieldIndex = 0;
                StringBuilder dataString = new StringBuilder();

                foreach (byte b in Bytes)
                {
                    try
                    {
                        if ('#' == b)
                        {
                            payloadFields[payloadFieldIndex] = dataString.ToString();        // Assign the value when we get to the next field
                            payloadFieldIndex++;
                            dataString = new StringBuilder();
                        }
                        else if (13 == b || 10 == b)	// Stop at <return> and "line feed" chars
                        {
                            break;
                        }
                        else
                        {
                            dataString.Append((char)b);
                        }
                    }
                    catch (System.Exception)
                    {
                        return CommandPacketBase.PacketState.Failed;
                    }
                }

                //  making sure header is there
                if (3 != payloadFieldIndex)
                {
                    return CommandPacketBase.PacketState.Incomplete;
                }

                try
                {
                    // Total = (field1 * 2 + 1) * field2 + header length including LF. For
                    // "DL#4#2#" CR LF this is (4 * 2 + 1) * 2 + 9 = 27 bytes. Non-numeric fields,
                    // or values above 65535, give Failed.
                    BytesExpected = (UInt16.Parse(payloadFields[1]) * 2u + 1u) * UInt16.Parse(payloadFields[2]) + (uint)(Array.IndexOf(Bytes, (byte)10) + 1);
                }
                catch (System.Exception)
                {
                    return CommandPacketBase.PacketState.Failed;
                }

                // got header, grab count of bytes
                if (Bytes.Length >= BytesExpected)
                {
                    return CommandPacketBase.PacketState.Complete;
                }
                return CommandPacketBase.PacketState.Incomplete;
            }

            // Once the header is known, only the accumulated length is checked.
            if (Bytes.Length >= BytesExpected)
            {
                return CommandPacketBase.PacketState.Complete;
            }
            return CommandPacketBase.PacketState.Incomplete;

        }
    }
}
