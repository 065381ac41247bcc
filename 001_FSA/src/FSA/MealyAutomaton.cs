#region Using Directives

using System;

#endregion

namespace FSA {
    /// <summary>
    /// Provides Mealy automaton implementation.
    /// Provides single-array encoding of output and transition table,
    /// hence destroys semantic that distinguishes moore and mealy - and merge them into 1
    /// automaton.
    /// </summary>
    public partial class MealyAutomaton : FiniteStateAutomaton {
        /// <summary>
        /// The constructor always replaces this initial value.
        /// </summary>
        private readonly MealyState[] states = new MealyState[0];

        /// <summary>
        /// Initializes a new instance of the <see cref="MealyAutomaton"/> class.
        /// </summary>
        /// <param name="states">The states.</param>
        public MealyAutomaton(MealyState[] states) {
            if (states == null) throw new ArgumentNullException("states");
            this.states = states;
        }

        /// <summary>
        /// Sets the automaton to initial state
        /// </summary>
        public override void Reset() { CurrentState = 0; }

        /// <summary>
        /// Sends a signal to automaton.
        /// </summary>
        /// <param name="input"></param>
        /// <returns>Output produced by automaton</returns>
        public override Int32 Send(Int32 input) {
            // receive output - function assumes this step is OK.
            MealySymbol transition = states[CurrentState].Table[input];
            // move to state asigned
            CurrentState = transition.State;
            // return output of the transition taken
            return transition.Output;
        }

        /// <summary>
        /// Creates a shallow copy of the automaton
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        /// All class members added in inherited classed will be copied.
        /// </remarks>
        public override FiniteStateAutomaton ShallowCopy() { return new MealyAutomaton(states); }

        /// <summary>
        /// Sends the safe.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentOutOfRangeException">If input provided is not in fsa's states.</exception>
        /// <exception cref="InvalidOperationException">If table is not correctly defined.</exception>
        public Int32 SendSafe(Int32 input) {
            // check if input is valid
            if (input < 0 || input >= states[CurrentState].Table.Length) 
                throw new ArgumentOutOfRangeException("input");
            // receive output - function assumes this step is OK.
            MealySymbol transition = states[CurrentState].Table[input];
            // checking whether move is correct
            if (transition.State < 0 || transition.State >= states.Length) 
                throw new InvalidOperationException(String.Format("Cannot move to state {0} (index out of bounds).", transition.State));
            // move to state asigned
            CurrentState = transition.State;
            // return output of the transition taken
            return transition.Output;
        }

        /// <summary>
        /// Creation of Moore automaton to this mealy automaton is not yet supported.
        /// </summary>
        /// <exception cref="NotImplementedException"></exception>
        public MooreAutomaton ToMoore() {
            throw new NotImplementedException("Why would somebody want such a conversion?");
        }
#pragma warning disable 1591
        public int[] FastRun(int[] input) {
            return FastRun(GetTables(), input);
        }
        /// <summary>
        /// Gets the transition tables Q and R for this automaton.
        /// </summary>
        public MealyTables GetTables() {
            var stateCount = states.Length;

            // With no states, the tables are returned empty.
            if (stateCount == 0) return new MealyTables();

            var tableLength = GetStateLength();

            // Q[state, input, 0] is the next state and Q[state, input, 1] is the output. Null
            // states keep zeros.
            var Q = new int[stateCount, tableLength, 2];
            for (var i = 0; i < stateCount; i++) {
                if (states[i] != null)
                    for (var k = 0; k < tableLength; k++) {
                        Q[i, k, 0] = states[i].Table[k].State;
                        Q[i, k, 1] = states[i].Table[k].Output;
                    }
            }

            return new MealyTables {
             Q = Q
            };
        }
#pragma warning restore 1591

        /// <summary>
        /// Reads states[0] first, so the first state must be non-null and every state must have the
        /// same table length.
        /// </summary>
        private Int32 GetStateLength() {
            var stateCount = states.Length;
            var tableLength = states[0].Table.Length;
            for (var i = 0; i < stateCount; i++) {
                if (states[i] != null) {
                    if (states[i].Table.Length != tableLength)
                        throw new FsaException("All states must have table of the same size to perform this operation.");
                }
            }
            return tableLength;
        }
    }
}
