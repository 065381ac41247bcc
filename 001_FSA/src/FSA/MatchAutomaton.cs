#region Using Directives

using System;

#endregion

namespace FSA {
    /// <summary>
    /// Provides fsa wrapper capable of matching inputs and outputs
    /// </summary>
    /// <typeparam name="TInput">type of input</typeparam>
    /// <typeparam name="TOutput">type of output</typeparam>
    public class MatchAutomaton<TInput, TOutput> : FiniteStateAutomaton {
        private Converter<TInput, Int32> inputMatch;
        private Converter<Int32, TOutput> outputMatch;
        private readonly FiniteStateAutomaton fsa;

        /// <summary>
        /// Initializes a new instance of the <see cref="MatchAutomaton&lt;TInput, TOutput&gt;"/> class.
        /// </summary>
        /// <param name="fsa">The fsa to wrap.</param>
        public MatchAutomaton(FiniteStateAutomaton fsa) { this.fsa = fsa; CurrentState = fsa.CurrentState; }

        /// <summary>
        /// Gets or sets the converter that converts output type TInput to integer input (used by underlying automaton).
        /// </summary>
        /// <value>The input match.</value>
        public Converter<TInput, Int32> InputMatch { get { return inputMatch; } set { inputMatch = value; } }

        /// <summary>
        /// Gets or sets the converter that converts automaton integer output signal to type specified by TOutput.
        /// </summary>
        /// <value>The output match.</value>
        public Converter<Int32, TOutput> OutputMatch { get { return outputMatch; } set { outputMatch = value; } }

        /// <summary>
        /// Gets the wrapped fsa.
        /// </summary>
        /// <value>The underlying fsa.</value>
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
        /// Sends a signal to automaton. Mapping methods are used to match the input and output signals.
        /// </summary>
        /// <param name="input"></param>
        /// <returns>Output produced by automaton</returns>
        public TOutput Send(TInput input) {
            // Both converters must be set before this overload is called. Send(Int32) skips them.
            return outputMatch(Send(inputMatch(input)));
        }

        /// <summary>
        /// Creates a shallow copy of the automaton
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        /// All class members added in inherited classed will be copied.
        /// </remarks>
        public override FiniteStateAutomaton ShallowCopy() {
            // The converters are copied as references, and the wrapped automaton is copied too, so
            // the two wrappers move independently.
            return new MatchAutomaton<TInput, TOutput>(Fsa.ShallowCopy()) {
                inputMatch = inputMatch,
                outputMatch = outputMatch
            };
        }

        /// <summary>
        /// Creates a shallow copy of the automaton, with the wrapped automaton in its current state
        /// </summary>
        /// <returns></returns>
        public override FiniteStateAutomaton StateCopy() {
            return new MatchAutomaton<TInput, TOutput>(Fsa.StateCopy()) {
                inputMatch = inputMatch,
                outputMatch = outputMatch
            };
        }
    }
}
