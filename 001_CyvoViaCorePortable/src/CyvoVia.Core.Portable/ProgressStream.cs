/*
 * Wraps another stream, passes every call through to it, and after each read raises BytesRead with
 * the wrapped stream's position and length, so a caller can follow how far a read has got. Writes,
 * seeks and length changes are forwarded without any event.
 */
using System;
using System.IO;

namespace CyvoVia.Core
{
    /// <summary>
    /// Wraps a stream and reports the position in it after each read.
    /// </summary>
    public class ProgressStream : Stream
    {
        /// <summary>
        /// Owned by this wrapper: disposing the wrapper disposes it.
        /// </summary>
        private readonly Stream mStream;

        /// <summary>
        /// Raised after each read with the position and length of the wrapped stream.
        /// </summary>
        public event EventHandler<ProgressStreamEventArgs> BytesRead;

        public ProgressStream(Stream pStream)
        {
            mStream = pStream;
        }

        public override bool CanRead
        {
            get { return mStream.CanRead; }
        }

        public override bool CanSeek
        {
            get { return mStream.CanSeek; }
        }

        public override bool CanWrite
        {
            get { return mStream.CanWrite; }
        }

        public override long Length
        {
            get { return mStream.Length; }
        }

        public override long Position
        {
            get { return mStream.Position; }
            set { mStream.Position = value; }
        }

        public override int Read(byte[] pBuffer, int pOffset, int pCount)
        {
            var vRead = mStream.Read(pBuffer, pOffset, pCount);
            // The handler is copied before the null check so an unsubscribe on another thread
            // between the check and the call can't leave a null to invoke.
            var vHandler = BytesRead;
            if (vHandler != null)
                vHandler(this, new ProgressStreamEventArgs(mStream.Position, mStream.Length));
            return vRead;
        }

        public override void Write(byte[] pBuffer, int pOffset, int pCount)
        {
            mStream.Write(pBuffer, pOffset, pCount);
        }

        public override long Seek(long pOffset, SeekOrigin pOrigin)
        {
            return mStream.Seek(pOffset, pOrigin);
        }

        public override void SetLength(long pValue)
        {
            mStream.SetLength(pValue);
        }

        public override void Flush()
        {
            mStream.Flush();
        }

        protected override void Dispose(bool pDisposing)
        {
            if (pDisposing)
                mStream.Dispose();
            base.Dispose(pDisposing);
        }
    }
}
