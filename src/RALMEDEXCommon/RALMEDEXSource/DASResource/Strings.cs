namespace RALMEDEX.DASLib.DASResource
{
    /// <summary>
    /// Message texts of the library.
    /// </summary>
    public static class Strings
    {
        public const string Slice_CommandBase_ReceiveBlockOK_Err1 = "Unexpected packet state: {0}";
        public const string QueryEventData_GetChannelData_Err1 = "Channel number is out of range.";
    }
}
