#region Using Directives

using System;

#endregion

namespace FSA {
    public partial class MealyAutomaton {
        /// <summary>
        /// Runs the input through the table from state 0 and gives one output for each input:
        /// the output Q[state, input, 1] of the transition, which then moves to Q[state, input, 0].
        /// </summary>
        /// <param name="tables">The tables that <see cref="GetTables"/> gives.</param>
        /// <param name="input">The input symbols.</param>
        /// <returns>The outputs, one for each input symbol.</returns>
        public static Int32[] FastRun(MealyTables tables, Int32[] input) {
            var q = tables.Q;
            var output = new Int32[input.Length];
            var state = 0;
            for (var i = 0; i < input.Length; i++) {
                output[i] = q[state, input[i], 1];
                state = q[state, input[i], 0];
            }
            return output;
        }
    }
}
