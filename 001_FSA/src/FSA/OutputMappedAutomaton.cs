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
        public OutputMappedAutomaton(FiniteStateAutomaton fsa) { this.fsa = fsa; CurrentState = fsa.CurrentState; }

        /// <summary>
        /// Gets or sets the output map that is used to convert automaton answer to specific objects.
        /// </summary>
        /// <value>The output map.</value>
        public Dictionary<Int32, TOutput> OutputMap { get { return outputMap; } set { outputMap = value; } }

        /// <summary>
        /// Sets the automaton to initial state
        /// </summary>
        public override void Reset() { fsa.Reset(); CurrentState = fsa.CurrentState; }

        /// <summary>
        /// Sends a signal to automaton.
        /// </summary>
        /// <param name="input"></param>
        /// <returns>Output produced by automaton</returns>
        public override Int32 Send(Int32 input) { Int32 output = fsa.Send(input); CurrentState = fsa.CurrentState; return output; }

        /// <summary>
        /// Same as <code>Send(input)</code>, althought it transforms automaton results into specified object using this objects
        /// output mapper.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns></returns>
        public TOutput SendAndMap(Int32 input) { return outputMap[Send(input)]; }

        /// <summary>
        /// Creates a shallow copy of the automaton
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        /// All class members added in inherited classed will be copied.
        /// </remarks>
        public override FiniteStateAutomaton ShallowCopy() { return new OutputMappedAutomaton<TOutput>(fsa.ShallowCopy()) { outputMap = outputMap }; }

        /// <summary>
        /// Creates a shallow copy of the automaton, with the wrapped automaton in its current state
        /// </summary>
        /// <returns></returns>
        public override FiniteStateAutomaton StateCopy() { return new OutputMappedAutomaton<TOutput>(fsa.StateCopy()) { outputMap = outputMap }; }
    }
}
