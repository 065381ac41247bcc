#region Using Directives

using System;

#endregion

namespace FSA {
    public partial class MooreAutomaton {
        /// <summary>
        /// Runs the input through the tables from state 0 and gives one output for each input:
        /// the output R of the state that Q moves to.
        /// </summary>
        /// <param name="tables">The tables that <see cref="GetTables"/> gives.</param>
        /// <param name="input">The input symbols.</param>
        /// <returns>The outputs, one for each input symbol.</returns>
        public static Int32[] FastRun(MooreTables tables, Int32[] input) {
            var q = tables.Q;
            var r = tables.R;
            var output = new Int32[input.Length];
            var state = 0;
            for (var i = 0; i < input.Length; i++) {
                state = q[state, input[i]];
                output[i] = r[state];
            }
            return output;
        }
    }
}
