#region Using Directives


#endregion

namespace FSA {
    /// <summary>
    /// Provides table generator for mealy automaton states.
    /// </summary>
    public class MealyAsciiTableGenerator : AsciiTableGenerator<MealySymbol> {
        /// <summary>
        /// Initializes a new instance of the <see cref="MealyAsciiTableGenerator"/> class.
        /// </summary>
        public MealyAsciiTableGenerator() { }
    }
}
