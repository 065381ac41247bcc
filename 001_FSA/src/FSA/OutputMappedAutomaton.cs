#region Using Directives

using System;
using System.Collections.Generic;

#endregion

namespace FSA {
    /// <summary>
    /// Provides wrapper for automatons. Allows to return something else then
    /// numbers from the probe.
    /// </summary>
    /// <typeparam name="TOutput">The type of the output.</typeparam>
    public class OutputMappedAutomaton<TOutput> : FiniteStateAutomaton {
        private readonly FiniteStateAutomaton fsa;
        /// <summary>
        /// The setter accepts null, and SendAndMap then fails. A missing output key throws
        /// KeyNotFoundException.
        /// </summary>
        private Dictionary<Int32, TOutput> outputMap = new Dictionary<Int32, TOutput>();

        /// <summary>
        /// Initializes a new instance of the <see cref="OutputMappedAutomaton&lt;TOutput&gt;"/> class.
        /// </summary>
        /// <param name="fsa">The fsa to wrap.</param>
        public OutputMappedAutomaton(FiniteStateAutomaton fsa) { this.fsa = fsa; }

        /// <summary>
        /// Gets or sets the output map that is used to convert automaton answer to specific objects.
        /// </summary>
        /// <value>The output map.</value>
        public Dictionary<Int32, TOutput> OutputMap { get { return outputMap; } set { outputMap = value; } }

        /// <summary>
        /// Sets the automaton to initial state
        /// </summary>
        public override void Reset() { fsa.Reset(); }

        /// <summary>
        /// Sends a signal to automaton.
        /// </summary>
        /// <param name="input"></param>
        /// <returns>Output produced by automaton</returns>
        public override Int32 Send(Int32 input) { return fsa.Send(input); }

        /// <summary>
        /// Same as <code>Send(input)</code>, althought it transforms automaton results into specified object using this objects
        /// output mapper.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns></returns>
        public TOutput SendAndMap(Int32 input) { return outputMap[fsa.Send(input)]; }

        /// <summary>
        /// Creates a shallow copy of the automaton
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        /// All class members added in inherited classed will be copied.
        /// </remarks>
        public override FiniteStateAutomaton ShallowCopy() { return fsa.ShallowCopy(); }
    }
}
