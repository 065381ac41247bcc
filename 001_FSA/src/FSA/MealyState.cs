/*
 * Holds one Mealy state's transition row, indexed by input value.
 */
#region Using Directives


#endregion

namespace FSA {
    public class MealyState {
        public MealyState() { }

        /// <summary>
        /// Each entry gives the next state index and the output for that input.
        /// </summary>
        public MealySymbol[] Table { get; set; }
    }
}
