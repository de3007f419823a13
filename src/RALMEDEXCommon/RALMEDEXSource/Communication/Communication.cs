using System;

namespace RALMEDEX.DASLib.Communication
{
    /// <summary>
    /// What a command tells the link after each block that it receives.
    /// </summary>
    public enum CommandReceiveAction
    {
        Continue,
        Done
    }

    /// <summary>
    /// One block received from the sensor.
    /// </summary>
    public interface ICommunicationReport
    {
        byte[] Data { get; }
    }

    /// <summary>
    /// The link to a sensor. The library's caller hands it in.
    /// </summary>
    public interface ICommunication
    {
        /// <summary>
        /// Sends one command and hands each block that comes back to receiveBlock, until it answers Done.
        /// </summary>
        void Send(byte[] data, Func<ICommunicationReport, CommandReceiveAction> receiveBlock);
    }
}
