#region Using Directives

using System;

#endregion

namespace FSA {
    /// <summary>
    /// Provides an automaton exception.
    /// </summary>
    public class FsaException : Exception {
        /// <summary>
        /// Initializes a new instance of the <see cref="FsaException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public FsaException(String message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="FsaException"/> class.
        /// </summary>
        /// <param name="s">The message.</param>
        public FsaException(String s) : base(s) { }
    }
}
