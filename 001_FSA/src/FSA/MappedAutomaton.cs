#region Using Directives

using System;
using System.Collections.Generic;

#endregion

namespace FSA {
    /// <summary>
    /// Provides a a wrapper for automatons. Allows to use C# objects instead of ordinal
    /// numbers for automaton output and input.
    /// </summary>
    /// <typeparam name="TInput">The type of the input.</typeparam>
    /// <typeparam name="TOutput">The type of the output.</typeparam>
    public class MappedAutomaton<TInput, TOutput> : FiniteStateAutomaton {
        private readonly FiniteStateAutomaton fsa;
        /// <summary>
        /// A key missing from either map throws KeyNotFoundException in Send(TInput).
        /// </summary>
        private Dictionary<TInput, Int32> inputMap = new Dictionary<TInput, Int32>();
        private Dictionary<Int32, TOutput> outputMap = new Dictionary<Int32, TOutput>();

        /// <summary>
        /// Initializes a new instance of the <see cref="MappedAutomaton&lt;TInput, TOutput&gt;"/> class.
        /// </summary>
        /// <param name="fsa">The fsa to wrap.</param>
        public MappedAutomaton(FiniteStateAutomaton fsa) { this.fsa = fsa; CurrentState = fsa.CurrentState; }

        /// <summary>
        /// Gets or sets the map containing mappings between inputs and one integer numbers.
        /// </summary>
        /// <value>The input map.</value>
        public Dictionary<TInput, Int32> InputMap { get { return inputMap; } set { if (value == null) throw new ArgumentNullException("value"); inputMap = value; } }

        /// <summary>
        /// Gets or sets the output map containing mappings between output and numbers.
        /// </summary>
        /// <value>The output map.</value>
        public Dictionary<Int32, TOutput> OutputMap { get { return outputMap; } set { if (value == null) throw new ArgumentNullException("value"); outputMap = value; } }

        /// <summary>
        /// Gets the fsa that is being wrapped.
        /// </summary>
        /// <value>The fsa.</value>
        public FiniteStateAutomaton Fsa { get { return fsa; } }

        /// <summary>
        /// Sets the automaton to initial state
        /// </summary>
        public override void Reset() { Fsa.Reset(); CurrentState = Fsa.CurrentState; }

        /// <summary>
        /// Sends a signal to automaton.
        /// </summary>
        /// <param name="input"></param>
        /// <returns>Output produced by automaton</returns>
        public override Int32 Send(Int32 input) { Int32 output = Fsa.Send(input); CurrentState = Fsa.CurrentState; return output; }

        /// <summary>
        /// Same as sending signar to the automaton, except conversion of signals and output numbers into objects.
        /// This function serves to hide numbers coding.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns></returns>
        public TOutput Send(TInput input) { return outputMap[Send(inputMap[input])]; }

        /// <summary>
        /// Creates a shallow copy of the automaton
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        /// All class members added in inherited classed will be copied.
        /// </remarks>
        public override FiniteStateAutomaton ShallowCopy() { return new MappedAutomaton<TInput, TOutput>(Fsa.ShallowCopy()) { inputMap = inputMap, outputMap = outputMap }; }

        /// <summary>
        /// Creates a shallow copy of the automaton, with the wrapped automaton in its current state
        /// </summary>
        /// <returns></returns>
        public override FiniteStateAutomaton StateCopy() { return new MappedAutomaton<TInput, TOutput>(Fsa.StateCopy()) { inputMap = inputMap, outputMap = outputMap }; }
    }
}
