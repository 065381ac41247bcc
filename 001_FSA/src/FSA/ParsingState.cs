#region Using Directives

using System;
using System.Collections.Generic;

#endregion

namespace FSA {
    /// <summary>
    /// Represents a state for parsing automaton
    /// </summary>
    public class ParsingState {
        /// <summary>
        /// Defaults to state 0 when not set.
        /// </summary>
        private Int32 emptyTransition;
        /// <summary>
        /// "First occurrence" means the Dictionary's enumeration order.
        /// </summary>
        private Dictionary<String, Int32> expressions = new Dictionary<string, Int32>();
        private Int32 output;
        /// <summary>
        /// ParsingAutomaton.Send(Char) checks these before the expressions.
        /// </summary>
        private Dictionary<Char, Int32> specificCharacters = new Dictionary<char, int>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ParsingState"/> class.
        /// </summary>
        public ParsingState() { }

        /// <summary>
        /// Represents list of regular expressions. First occurence will be taken.
        /// </summary>
        /// <value>The expressions.</value>
        public Dictionary<String, Int32> Expressions {
            get { return expressions; }
            set {
                if (value == null) throw new ArgumentNullException("value");
                expressions = value;
            }
        }

        /// <summary>
        /// Gets or sets the state that will be transition to if no known expression matches the token.
        /// </summary>
        /// <value>The empty transition.</value>
        public Int32 EmptyTransition {
            get { return emptyTransition; }
            set { emptyTransition = value; }
        }

        /// <summary>
        /// Gets or sets the output of this states.
        /// </summary>
        /// <value>The output.</value>
        public Int32 Output {
            get { return output; }
            set { output = value; }
        }

        /// <summary>
        /// Values that can be send to given state. This speeds up decisions if the value is numerical.
        /// </summary>
        /// <value>The specific characters.</value>
        public Dictionary<Char, Int32> SpecificCharacters {
            get { return specificCharacters; }
            set {
                if (value == null) throw new ArgumentNullException("value");
                specificCharacters = value;
            }
        }
    }
}
