#region Using Directives

using System;

#endregion

namespace FSA {
    /// <summary>
    /// Provides Moore automaton implementation.
    /// Provides single-array encoding of output and transition table,
    /// hence destroys semantic that distinguishes moore and mealy - and merge them into 1
    /// automaton.
    /// </summary>
    public partial class MooreAutomaton : FiniteStateAutomaton {
        private readonly MooreState[] states;

        /// <summary>
        /// Initializes a new instance of the <see cref="MooreAutomaton"/> class.
        /// </summary>
        /// <param name="states">The states.</param>
        /// <exception cref="ArgumentNullException">If states is null.</exception>
        public MooreAutomaton(MooreState[] states) {
            if (states == null)
                throw new ArgumentNullException("states");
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
            // assumes correct output - not thread safe
            CurrentState = states[CurrentState].Table[input];
            // Moore output depends only on the state just entered.
            return states[CurrentState].Output;
        }

        /// <summary>
        /// Creates a shallow copy of the automaton
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        /// All class members added in inherited classed will be copied.
        /// </remarks>
        public override FiniteStateAutomaton ShallowCopy() { return new MooreAutomaton(states); }

        /// <summary>
        /// Gets all states.
        /// </summary>
        /// <value>The states.</value>
        protected MooreState[] States { get { return states; } }

        /// <summary>
        /// Same as Send(int), however checks if operation is safe.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentOutOfRangeException">If input provided is not in fsa's states.</exception>
        /// <exception cref="InvalidOperationException">If table is not correctly defined.</exception>
        public Int32 SendSafe(Int32 input) {
            // check if input is valid
            if (input < 0 || input >= states[CurrentState].Table.Length)
                throw new ArgumentOutOfRangeException("input");
            // receive next state
            Int32 newState = states[CurrentState].Table[input];
            // if state is not defined
            if (newState < 0 || newState >= states.Length) throw new InvalidOperationException(String.Format("Cannot move to state {0} (index out of bounds).", newState));
            // move
            CurrentState = newState;
            // return output
            return states[CurrentState].Output;
        }

        /// <summary>
        /// Creates a mealy automaton - a pair to this automaton.
        /// </summary>
        /// <returns>a convertion of current fsa to mealy model</returns>
        public MealyAutomaton ToMealy() {
            // Each Mealy entry takes the target state and that target's Moore output. Example: if
            // state 0 goes to state 2 on input 1 and state 2 outputs 5, the entry is State 2,
            // Output 5.
            var stateCount = states.Length;
            // Requires at least one state, with states[0] non-null, and equal table lengths.
            var tableLength = GetStateLength();
            var mealyStates = new MealyState[stateCount];
            for (var i = 0; i < stateCount; i++) {
                if (states[i] != null) {
                    var mealyTable = new MealySymbol[tableLength];
                    for (int j = 0; j < tableLength; j++) {
                        mealyTable[j].State = states[i].Table[j];
                        mealyTable[j].Output = states[states[i].Table[j]].Output;
                    }
                    mealyStates[i] = new MealyState { Table = mealyTable };
                }
            }
            // destroy unneeded states
            var stateOffsets = new Int32[stateCount];
            var newStateCount = 0;
            for (var i = 0; i < stateCount; i++) {
                var iMealyState = mealyStates[i];
                if (iMealyState != null) {
                    stateOffsets[i] = newStateCount++;
                    for (var j = i + 1; j < stateCount; j++) {
                        var jMealyState = mealyStates[j];
                        if (jMealyState != null) {
                            var equal = true;
                            for (var k = 0; k < tableLength; k++) {
                                if (iMealyState.Table[k].Output != jMealyState.Table[k].Output ||
                                    iMealyState.Table[k].State != jMealyState.Table[k].State)
                                    equal = false;
                            }
                            if (equal) {
                                // A later duplicate reuses the earlier row's new index and is
                                // dropped.
                                stateOffsets[j] = stateOffsets[i];
                                mealyStates[j] = null;
                            }
                        }
                    }
                }
            }
            // reorder table
            var reordered = new MealyState[newStateCount];
            newStateCount = 0;
            for (var i = 0; i < stateCount; i++) {
                if (mealyStates[i] != null) {
                    // for all inputs
                    for (var j = 0; j < tableLength; j++) {
                        // offset
                        mealyStates[i].Table[j].State =
                            stateOffsets[mealyStates[i].Table[j].State];
                    }
                    reordered[newStateCount++] = mealyStates[i];
                }
            }

            // cut off redundand blank space
            var newArray = new MealyState[newStateCount];
            Array.Copy(reordered, newArray, newArray.Length);

            return new MealyAutomaton(newArray);
        }

#pragma warning disable 1591
        public int[] FastRun(int[] input) {
            return FastRun(GetTables(), input);
        }
        /// <summary>
        /// Gets the transition tables Q and R for this automaton.
        /// </summary>
        public MooreTables GetTables() {
            var stateCount = states.Length;

            // With no states, the tables are returned empty.
            if (stateCount == 0) return new MooreTables();

            var tableLength = GetStateLength();

            // Q[state, input] holds the next state and R[state] holds the output. Null states keep
            // rows of zeros.
            var Q = new int[stateCount, tableLength];
            for (var i = 0; i < stateCount; i++) {
                if (states[i] != null)
                    for (var k = 0; k < tableLength; k++) {
                        Q[i, k] = states[i].Table[k];
                    }
            }

            var R = new int[stateCount];
            for (var i = 0; i < stateCount; i++) {
                if (states[i] != null)
                    R[i] = states[i].Output;
            }

            return new MooreTables {
                Q = Q, R = R
            };
        }
#pragma warning restore 1591

        /// <summary>
        /// Reads states[0] first, so an empty array or a null first state fails here. Null states
        /// are skipped in the length check.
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
