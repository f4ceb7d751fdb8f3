using System;

namespace CyvoVia.Core
{
    /// <summary>
    /// The position and length of the stream that a ProgressStream reads.
    /// </summary>
    public class ProgressStreamEventArgs : EventArgs
    {
        public ProgressStreamEventArgs(long pStreamPosition, long pStreamLength)
        {
            StreamPosition = pStreamPosition;
            StreamLength = pStreamLength;
        }

        public long StreamPosition { get; private set; }

        public long StreamLength { get; private set; }
    }
}
