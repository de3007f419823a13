using System.Linq;
using RALMEDEX.DASLib.Communication;

namespace RALMEDEX.DASLib.Command.Ribeye
{
    /// <summary>
    /// Description, Query if the Input Arm(S) and Input Trigger(T) wires are held at high impedance. A low 80 Hz period wave is output when triggered. Immdeately issue the DisarmCommand command to stop recording. Wait (Pre+Post Trigger Time) from Arm Command until data is available. Issue the DownloadTestData command to obtain measured data over the range.
    /// -- No Parameters
    /// Sensor Responses
    /// Errors (if any) return:
    /// #status_code#'S_return_parameter' status_code==Idle(0), return_parameter undefined
    /// #status_code#'S_return_parameter' status_code==Armed(1), return_parameter undefined
    /// #status_code#'S_return_parameter' status_code==Busy(2), return_parameter undefined
    /// #status_code#'S_return_parameter' status_code==DownloadReady(3), return_parameter undefined
    /// 
    /// Examples:
    /// commandstring = "S"
    /// #0#0# - return, idle
    /// #0#1# - return, armed
    /// #0#2# - return, busy
    /// #0#3# - return, download data ready
    /// </summary>
    public class QueryArmAndTriggerStatus : ArmCommands
    {
        private enum StatusCodeEnum : int
        {
            Idle = 0,
            Armed,
            Busy,
            DataAvailable
        }

        protected override Commands _Command
        {
            get { return Commands.QueryArmAndTriggerStatus; }
        }


        readonly string StatusCommand = "S";
        public bool IsArmed = false;
        public bool IsRecording = false;
        public bool IsTriggered = false;


        /// <summary>
        /// Primary constructor
        /// </summary>
        /// <param name="sock"></param>
        public QueryArmAndTriggerStatus(ICommunication sock) : base(sock) { InitializeMembers(); }
        public QueryArmAndTriggerStatus(ICommunication sock, int TimeoutMillisec) : base(sock, TimeoutMillisec) { InitializeMembers(); }

        /// <summary>
        /// Initialize object members
        /// </summary>
        private void InitializeMembers()
        {
            command.Parameter = new string[1];
            command.SetParameter(0, StatusCommand);
        }

        protected override CommandReceiveAction WholePackage()
        {
            if (response.Status == CommandPacket.CommandStatus.Success && response.Parameter.Length == 2)
            {
                int o;
                response.GetParameter(1, out o);

                StatusCodeEnum statusCode = (StatusCodeEnum)o;

                switch (statusCode)
                {
                    case StatusCodeEnum.Idle:
                        IsArmed = false;
                        IsRecording = false;
                        IsTriggered = false;
                        break;
                    case StatusCodeEnum.Armed:
                        IsArmed = true;
                        IsRecording = true;
                        IsTriggered = false;
                        break;
                    case StatusCodeEnum.Busy:
                        IsArmed = true;
                        IsRecording = true;
                        IsTriggered = true;
                        break;
                    default:
                        IsArmed = false;
                        IsRecording = false;
                        IsTriggered = false;
                        break;
                }
            }

            return CommandReceiveAction.Done;
        }

    }
}
