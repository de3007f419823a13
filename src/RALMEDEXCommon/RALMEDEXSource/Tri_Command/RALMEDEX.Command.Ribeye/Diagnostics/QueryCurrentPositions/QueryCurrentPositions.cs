/*
 * Asks the device for its current positions by sending a single CURRENT_POSITIONS field. On a
 * Success response, it reads a channel count from field 1 and a comma-separated list of floats
 * from field 2 into Positions. The values are replaced only by a later successful response. Until
 * one arrives, Positions is null and NumberOfChannels is 0.
 */
using System;
using System.Linq;
using System.Globalization;
using RALMEDEX.DASLib.Communication;

namespace RALMEDEX.DASLib.Command.Ribeye
{
    public class QueryCurrentPositions : DiagnosticsCommands
    {

        int _numChannels;
        float[] _Positions;

        protected override Commands _Command
        {
            get { return Commands.QueryCurrentPositions; }
        }

        /// <summary>
        /// number of channels
        /// </summary>
        public int NumberOfChannels
        {
            get { return _numChannels;}
        }

        /// <summary>
        /// current positions
        /// </summary>
        public float[] Positions
        {
            get { return _Positions;}
        }

        #region Private Constants
        const string QueryCurrentPositionsCommand = "CURRENT_POSITIONS";
        #endregion

        public QueryCurrentPositions(ICommunication sock) : base(sock) { InitializeMembers(); }
        public QueryCurrentPositions(ICommunication sock, int TimeoutMillisec) : base(sock, TimeoutMillisec) { InitializeMembers(); }

        private void InitializeMembers()
        {
            command.Parameter = new string[1];
            command.SetParameter( 0, QueryCurrentPositionsCommand);
        }



        protected override CommandReceiveAction WholePackage()
        {
            if (response.Status == CommandPacket.CommandStatus.Success)
            {
                // GetParameter uses TryParse, so a count that does not parse becomes 0 and leaves
                // an empty Positions array.
                response.GetParameter(1, out _numChannels);
                _Positions = new float[_numChannels];
                string s;
                response.GetParameter(2, out s);
                string[] numbers = s.Split(',');
                // If the last comma-separated piece contains a space, it is trimmed and split at
                // the space into two entries. For example, "1.5,2.0,3.25 4.0" becomes 1.5, 2.0,
                // 3.25 and 4.0.
                if (numbers[numbers.Length - 1].Contains(" "))
                {
                    string[] numbers2 = new string[numbers.Length + 1];
                    for (int j = 0; j < numbers.Length; j++)
                    {
                        numbers2[j] = numbers[j];
                    }
                    string[] lastNumbers = numbers[numbers.Length - 1].Trim().Split(' ');
                    numbers2[numbers2.Length - 2] = lastNumbers[0];
                    numbers2[numbers2.Length - 1] = lastNumbers[1];
                    numbers = numbers2;
                }
                // Only the first _numChannels pieces are parsed, and extra pieces are ignored.
                // Fewer pieces than channels throws IndexOutOfRangeException, and the invariant
                // culture expects a dot as the decimal separator.
                for (int j = 0; j < _numChannels; j++)
                {
                    _Positions[j] = float.Parse(numbers[j], CultureInfo.InvariantCulture);
                }
            }
            // Done is returned whatever the status, so a failed response simply leaves the
            // previous values in place.
            return CommandReceiveAction.Done;
        }
    }
}
