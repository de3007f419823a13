/*
 * Reads the sensor's serial number: both constructors set the single SERIAL_NUMBER parameter, and
 * WholePackage copies reply parameter 1 into the string exposed by SerialNumber.
 */
using System;
using RALMEDEX.DASLib.Communication;

namespace RALMEDEX.DASLib.Command.Ribeye
{
    /// <summary>
    /// Description, Query the serial number of the sensor.
    /// CommandString = "SERIAL_NUMBER"
    /// </summary>
    public class QuerySerialNumber : InformationCommands
    {
        #region Private Constants
        const string SerialNumberCommand = "SERIAL_NUMBER";
        #endregion

        #region Base Class Defines
        protected override Commands _Command
        {
            get { return Commands.QuerySerialNumber; }
        }
        public string SerialNumber { get { return _serialnumber; } }
        /// <summary>
        /// Starts as an empty string, so SerialNumber is not null before any reply arrives.
        /// </summary>
        private string _serialnumber = string.Empty;
        #endregion

        #region Constructors
        public QuerySerialNumber(ICommunication sock)
            : base(sock)
        {
            command.Parameter = new string[1];

            command.SetParameter(0, SerialNumberCommand);
        }

        public QuerySerialNumber(ICommunication sock, int TimeoutMillisec)
            : base(sock, TimeoutMillisec)
        {
            command.Parameter = new string[1];

            command.SetParameter(0, SerialNumberCommand);
        }
        #endregion

        protected override CommandReceiveAction WholePackage()
        {
            // A failed status skips the read, which leaves the previous serial number in place.
            if (response.Status == CommandPacket.CommandStatus.Success)
            {
                // Any exception from reading the parameter is swallowed, so a malformed reply
                // still finishes as Done, and SerialNumber keeps its earlier value unless
                // GetParameter had already assigned it.
                try
                {
                    response.GetParameter(1, out _serialnumber);
                }
                catch (System.Exception ex)
                {
                    ex.ToString();
                };
            }
            return CommandReceiveAction.Done;
        }
    }
}
