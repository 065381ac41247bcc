#region Using Directives

using System;
using System.Collections.Generic;

#endregion

namespace FSA {
    /// <summary>
    /// Provides fsa implementation that can map
    /// </summary>
    /// <typeparam name="TInput">The type of the input.</typeparam>
    public class InputMappedAutomaton<TInput> : FiniteStateAutomaton {
        private readonly FiniteStateAutomaton fsa;
        /// <summary>
        /// An input missing from the map throws KeyNotFoundException.
        /// </summary>
        private Dictionary<TInput, Int32> inputMap = new Dictionary<TInput, Int32>();
        /// <summary>
        /// Initializes a new instance of the <see cref="InputMappedAutomaton&lt;TInput&gt;"/> class.
        /// </summary>
        /// <param name="fsa">The fsa to wrap.</param>
        public InputMappedAutomaton(FiniteStateAutomaton fsa) { this.fsa = fsa; CurrentState = fsa.CurrentState; }

        /// <summary>
        /// Gets or sets the input converting map.
        /// </summary>
        /// <value>The input map.</value>
        public Dictionary<TInput, Int32> InputMap { get { return inputMap; } set { if (value == null) throw new ArgumentNullException("value"); inputMap = value; } }

        /// <summary>
        /// Sets the automaton to initial state
        /// </summary>
        public override void Reset() { fsa.Reset(); CurrentState = fsa.CurrentState; }

        /// <summary>
        /// Sends a signal to automaton and calculates its ouput.
        /// </summary>
        /// <param name="input"></param>
        /// <returns>Output produced by automaton</returns>
        public override Int32 Send(Int32 input) { Int32 output = fsa.Send(input); CurrentState = fsa.CurrentState; return output; }

        /// <summary>
        /// Sends the signal to automaton given object. Automaton results will be converted to numerical value.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns></returns>
        public Int32 Send(TInput input) { return Send(inputMap[input]); }

        /// <summary>
        /// Creates a shallow copy of the automaton
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        /// All class members added in inherited classed will be copied.
        /// </remarks>
        public override FiniteStateAutomaton ShallowCopy() { return new InputMappedAutomaton<TInput>(fsa.ShallowCopy()) { inputMap = inputMap }; }

        /// <summary>
        /// Creates a shallow copy of the automaton, with the wrapped automaton in its current state
        /// </summary>
        /// <returns></returns>
        public override FiniteStateAutomaton StateCopy() { return new InputMappedAutomaton<TInput>(fsa.StateCopy()) { inputMap = inputMap }; }
    }
}
