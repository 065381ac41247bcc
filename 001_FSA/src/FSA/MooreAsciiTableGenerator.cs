#region Using Directives

using System;

#endregion

namespace FSA {
    /// <summary>
    /// Provides table generator for moore automaton states.
    /// </summary>
    public class MooreAsciiTableGenerator : AsciiTableGenerator<Int32> {
        /// <summary>
        /// Initializes a new instance of the <see cref="MooreAsciiTableGenerator"/> class.
        /// </summary>
        public MooreAsciiTableGenerator() { }
    }
}
