using System.Collections.Generic;

namespace RALMEDEX.DASLib.Command
{
    /// <summary>
    /// Thread-safe accumulation of the blocks received for one command.
    /// </summary>
    public class CommandDataBuffer
    {
        private readonly List<byte> Bytes = new List<byte>();

        public void Enqueue(byte[] data)
        {
            lock (Bytes)
            {
                Bytes.AddRange(data);
            }
        }

        /// <summary>
        /// Returns all bytes received so far; empties the buffer when remove is true, else only peeks.
        /// </summary>
        public byte[] Dequeue(bool remove)
        {
            lock (Bytes)
            {
                byte[] data = Bytes.ToArray();
                if (remove)
                {
                    Bytes.Clear();
                }
                return data;
            }
        }
    }
}
