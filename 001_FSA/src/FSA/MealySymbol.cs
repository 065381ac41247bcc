#region Using Directives

using System;

#endregion

namespace FSA {
    /// <summary>
    /// Represents Symbol of the output table. That consists of state
    /// representation and output signal representation
    /// </summary>
    public struct MealySymbol {
        /// <summary>
        /// Output that will be done
        /// </summary>
        public Int32 Output;
        /// <summary>
        /// Move to that state
        /// </summary>
        public Int32 State;
        /// <summary>
        /// Returns the formatted string representation of this symbol.
        /// </summary>
        public override string ToString() {
            // Formats State first, then Output. For example, State 3 and Output 7 give "3,7".
            return String.Format("{0},{1}", State, Output);
        }
    }
}
