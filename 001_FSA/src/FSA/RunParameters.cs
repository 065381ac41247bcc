#region Using Directives

using System;
using System.IO;

#endregion

namespace FSA {
    /// <summary>
    /// Wraps parameters for the FiniteStateAutomaton.Run function.
    /// </summary>
    /// <seealso cref="FiniteStateAutomaton.Run" />
    public class RunParameters {
        private Boolean writeEcho;
        private Stream input;
        private Stream output;
        /// <summary>
        /// Run reads only ReaderMode. WriterMode is stored but not consulted there.
        /// </summary>
        private IOMode readerMode;
        private IOMode writerMode;

        /// <summary>
        /// Input stream to read data from
        /// </summary>
        public Stream Input { get { return input; } set { input = value; } }

        /// <summary>
        /// Output stream to write data to
        /// </summary>
        public Stream Output { get { return output; } set { output = value; } }

        /// <summary>
        /// Function to be used with an input stream
        /// </summary>
        public IOMode ReaderMode { get { return readerMode; } set { readerMode = value; } }

        /// <summary>
        /// Function to be used with an output stream
        /// </summary>
        public IOMode WriterMode { get { return writerMode; } set { writerMode = value; } }

        /// <summary>
        /// Indicates whether it is necessary to write input also with every output.
        /// Useful for defragmenting output streams.
        /// </summary>
        public Boolean WriteEcho { get { return writeEcho; } set { writeEcho = value; } }

        /// <summary>
        /// All fields start at their defaults: null streams, Char mode and no echo.
        /// </summary>
        public RunParameters() { }

        /// <summary>
        /// Lists data types that a stream can provided
        /// </summary>
        public enum IOMode {
            /// <summary>
            /// Indicates that the particular stream should treats values as 8bit (1byte) chars
            /// </summary>
            Char = 0,

            /// <summary>
            /// Indicates that the particulat stream should treats values as 32bit (4byte) integers
            /// </summary>
            Int32 = 1,

            /// <summary>
            /// Indicates the the particular stream should treats values as 8bit (1byte) bytes
            /// </summary>
            Byte = 2
        }
    }
}
