namespace RALMEDEX.DASLib.Command
{
    /// <summary>
    /// What a command hands to its caller's callback.
    /// </summary>
    public interface ICommandReport
    {
        object CallbackObject { get; set; }
        AbstractCommandBase.CommandStatus Status { get; set; }
    }
}
