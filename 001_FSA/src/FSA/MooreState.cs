#region Using Directives

using System;

#endregion

namespace FSA {
    /// <summary>
    /// Class for moore state
    /// </summary>
    public class MooreState {
        /// <summary>
        /// Output of moore state
        /// </summary>
        public Int32 Output { get; set; }


        /// <summary>
        /// Gets the table of the state.
        /// </summary>
        /// <value>The table.</value>
        /// <exception cref="System.ArgumentNullException">value is null.</exception>
        public Int32[] Table {
            get { return table; }
            set {
                // Null is rejected so that Send can index Table without a null check.
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                table = value;
            }
        }

        private Int32[] table;
    }
}
