#region Using Directives

using System;
using System.Threading;

#endregion

namespace System.IO {
    /// <summary>
    /// Provides a memory pipe. Strem written to pipe can be read from it.
    /// </summary>
    public class Pipe : Stream {
        /// <summary>
        /// Default length of pipe.
        /// </summary>
        public const Int32 DEFAULT_BUFFER_LENGTH = 16777216; // 2^24
        private readonly Int32 bufferLength;
        private readonly Byte[] buffer;
        /// <summary>
        /// These positions only grow. The buffer index is pos % bufferLength, and writePos -
        /// readPos is the number of unread bytes, kept within 0..bufferLength. Each side reads the
        /// other side's position through Interlocked, as the two sides run on two threads.
        /// </summary>
        private Int64 readPos, writePos;
        private Int64 readTimeout, writeTimeout;
        private volatile Boolean closeWrite;

        /// <summary>
        /// Initializes a new instance of the <see cref="Pipe"/> class with default buffer length.
        /// </summary>
        public Pipe() : this(DEFAULT_BUFFER_LENGTH) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="Pipe"/> class with specified buffer length.
        /// </summary>
        /// <param name="bufferLength">Length of the buffer.</param>
        public Pipe(Int32 bufferLength) {
            // Must be positive, because positions are taken modulo this value.
            this.bufferLength = bufferLength; this.buffer = new Byte[bufferLength];
        }

        /// <summary>
        /// Closes this stream and frees any associated resources.
        /// </summary>
        public override void Close() {
            // Readers then drain what is left and return a short count instead of waiting.
            closeWrite = true;
            base.Close();
        }

        /// <summary>
        /// Inherited. Does nothing.
        /// </summary>
        public override void Flush() { }

        /// <summary>
        /// Gets the length of buffer.
        /// </summary>
        /// <value>Length of the buffer.</value>
        public Int32 BufferLength { get { return bufferLength; } }

        /// <summary>
        /// Gets buffer of this pipe.
        /// </summary>
        /// <returns>bytes in pipe</returns>
        public Byte[] GetBuffer() { return this.buffer; }

        /// <summary>
        /// Inherited. Always throws <code>NotSupportedException</code>.
        /// </summary>
        /// <param name="offset">Point relative to origin from where to obtain position.</param>
        /// <param name="origin">Specifies the beginning, the end, or the current position as a reference point for <paramref name="offset"/>, using a value of type SeekOrigin.</param>
        /// <returns></returns>
        /// <exception cref="T:System.NotSupportedException">The stream does not support seeking.</exception>
        public override Int64 Seek(Int64 offset, SeekOrigin origin) { throw new NotSupportedException(); }

        /// <summary>
        /// Inherited. Always throws <code>NotSupportedException</code>.
        /// </summary>
        /// <param name="value">The desired length of the current stream in bytes.</param>
        public override void SetLength(Int64 value) { throw new NotSupportedException(); }

        /// <summary>
        /// Closes the write part of the pipe.
        /// </summary>
        public void CloseWrite() { closeWrite = true; }

        /// <summary>
        /// Gets a value indicating whether this is closed for writing.
        /// </summary>
        /// <value><c>true</c> if write is closed; otherwise, <c>false</c>.</value>
        public Boolean IsWriteClosed { get { return closeWrite; } }

        /// <summary>
        /// Reads a number of bytes into the byte array.
        /// </summary>
        /// <param name="buffer">Input buffer.</param>
        /// <param name="offset">The zero-based byte offset in <paramref name="buffer"/> at which to begin storing the data read from the pipe.</param>
        /// <param name="count">The maximum number of bytes to read.</param>
        /// <returns>The total number of bytes read into the buffer. This might be less than the number of bytes requested if the pipe is closed for writing and no more bytes are available.</returns>
        /// <exception cref="T:System.ArgumentOutOfRangeException"><paramref name="offset"/> or <paramref name="count"/> is negative, or their sum is larger than the buffer length.</exception><exception cref="T:System.TimeoutException">The read timeout has elapsed.</exception>
        public override unsafe Int32 Read(Byte[] buffer, Int32 offset, Int32 count) {
            Int32 i = offset + count;
            // The first check rejects bad arguments before anything is touched.
            if (offset < 0 || count < 0 || i > buffer.Length)
                throw new ArgumentOutOfRangeException("offset");

            Int32 j = offset;
            Int64 enteredAt = DateTime.Now.Ticks;
            fixed (Byte* callerBuffer = buffer)
            fixed (Byte* pipeBuffer = this.buffer) {
                Byte* callerByte = callerBuffer;
                do {
                    // Once closed and drained, the loop stops with fewer bytes than requested.
                    if (closeWrite && readPos == Interlocked.Read(ref writePos))
                        break;
                    while (readPos < Interlocked.Read(ref writePos) && j < i) {
                        // Example with bufferLength 16: readPos 18 reads index 2.
                        Byte* pipeByte = pipeBuffer + readPos % bufferLength;
                        *callerByte = *pipeByte;
                        Interlocked.Increment(ref readPos);
                        j++;
                        callerByte++;
                    }
                    // This is busy-polling at about 1 ms while waiting for the writer.
                    if (j != i)
                        Thread.Sleep(1);

                    // timeout exception, only while bytes are still missing
                    if (j != i && readTimeout > 0)
                        if (DateTime.Now.Ticks - enteredAt > readTimeout)
                            throw new TimeoutException();
                } while (j != i);
            }
            // This is short of count only when writing was closed.
            return j - offset;
        }

        /// <summary>
        /// Writes a sequence of bytes to the current stream and advances the current position within this stream by the number of bytes written.
        /// </summary>
        /// <param name="buffer">An array of bytes. This method copies <paramref name="count"/> bytes from <paramref name="buffer"/> to the current stream.</param>
        /// <param name="offset">The zero-based byte offset in <paramref name="buffer"/> at which to begin copying bytes to the current stream.</param>
        /// <param name="count">The number of bytes to be written to the current stream.</param>
        /// <exception cref="T:System.ArgumentOutOfRangeException"><paramref name="offset"/> or <paramref name="count"/> is negative, or their sum is greater than the buffer length.</exception><exception cref="T:System.IO.IOException">The pipe is closed for writing.</exception><exception cref="T:System.TimeoutException">The write timeout has elapsed.</exception>
        public override unsafe void Write(Byte[] buffer, Int32 offset, Int32 count) {
            CheckWriteClosed();

            Int32 i = offset + count;
            if (offset < 0 || count < 0 || i > buffer.Length)
                throw new ArgumentOutOfRangeException("offset");

            Int32 j = offset;
            Int64 enteredAt = DateTime.Now.Ticks;

            // write to continuos memory should be faster and somewhat more memory efficient and not increases buffer
            fixed (Byte* callerBuffer = buffer)
            fixed (Byte* pipeBuffer = this.buffer) {
                Byte* callerByte = callerBuffer;
                do {
                    // Blocks while the buffer is full, until a reader frees space.
                    while (writePos - Interlocked.Read(ref readPos) < bufferLength && j < i) {
                        // Example with bufferLength 16: writePos 35 writes index 3.
                        Byte* pipeByte = pipeBuffer + writePos % bufferLength;
                        *pipeByte = *callerByte++;
                        Interlocked.Increment(ref writePos);
                        j++;
                    }

                    if (j != i)
                        Thread.Sleep(1);

                    // timeout exception, only while bytes are still missing
                    if (j != i && writeTimeout > 0)
                        if (DateTime.Now.Ticks - enteredAt > writeTimeout)
                            throw new TimeoutException();
                } while (j != i);
            }

        }

        /// <summary>
        /// Write and the Position setter both fail once writing is closed.
        /// </summary>
        private void CheckWriteClosed() {
            if (closeWrite)
                throw new IOException("The pipe is closed for writing.");
        }

        /// <summary>
        /// Gets a value indicating whether the current stream can time out.
        /// </summary>
        /// <returns>true if a read or write timeout is set; otherwise, false.</returns>
        public override Boolean CanTimeout { get { return (readTimeout > 0 || writeTimeout > 0); } }
        /// <summary>
        /// Gets or sets a value, in miliseconds, that determines how long the stream will attempt to read before timing out.
        /// </summary>
        /// <value></value>
        /// <returns>
        /// A value, in miliseconds, that determines how long the stream will attempt to read before timing out.
        ///	</returns>
        /// <filterpriority>2</filterpriority>
        public override Int32 ReadTimeout { get { return (Int32)(readTimeout / TimeSpan.TicksPerMillisecond); } set { readTimeout = value * TimeSpan.TicksPerMillisecond; } }
        /// <summary>
        /// Gets or sets a value, in miliseconds, that determines how long the stream will attempt to write before timing out.
        /// </summary>
        /// <value></value>
        /// <returns>
        /// A value, in miliseconds, that determines how long the stream will attempt to write before timing out.
        ///	</returns>
        /// <filterpriority>2</filterpriority>
        public override Int32 WriteTimeout { get { return (Int32)(writeTimeout / TimeSpan.TicksPerMillisecond); } set { writeTimeout = value * TimeSpan.TicksPerMillisecond; } }
        /// <summary>
        /// When overridden in a derived class, gets a value indicating whether the current stream supports reading.
        /// </summary>
        /// <value></value>
        /// <returns>true if the stream supports reading; otherwise, false.</returns>
        public override Boolean CanRead { get { return true; } }
        /// <summary>
        /// When overridden in a derived class, gets a value indicating whether the current stream supports seeking.
        /// </summary>
        /// <value></value>
        /// <returns>true if the stream supports seeking; otherwise, false.</returns>
        public override Boolean CanSeek { get { return false; } }
        /// <summary>
        /// When overridden in a derived class, gets a value indicating whether the current stream supports writing.
        /// </summary>
        /// <value></value>
        /// <returns>true if the stream supports writing; otherwise, false.</returns>
        public override Boolean CanWrite { get { return !closeWrite; } }
        /// <summary>
        /// When overridden in a derived class, gets the length in bytes of the stream.
        /// </summary>
        /// <value></value>
        /// <returns>A long value representing the length of the stream in bytes.</returns>
        public override Int64 Length { get { return writePos; } }
        /// <summary>
        /// When overridden in a derived class, gets or sets the position within the current stream.
        /// </summary>
        /// <value></value>
        /// <returns>The current position within the stream.</returns>
        /// <exception cref="T:System.ArgumentOutOfRangeException">The position is outside of the data held by the pipe.</exception><exception cref="T:System.IO.IOException">The pipe is closed for writing.</exception>
        public override Int64 Position {
            get { return readPos; }
            set {
                // Only unread or not-yet-overwritten bytes can be revisited. Example: with
                // bufferLength 16 and writePos 40, valid values are 25..40.
                if (value > writePos || writePos - value >= bufferLength || writePos - value < 0)
                    throw new ArgumentOutOfRangeException("value");
                CheckWriteClosed();
                readPos = value;
            }
        }
    }
}
