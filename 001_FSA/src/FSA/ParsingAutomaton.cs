#region Using Directives

using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

#endregion

namespace FSA {
    /// <summary>
    /// Provides implementation of automaton based on regular expressions, which serves as
    /// parser
    /// </summary>
    public class ParsingAutomaton : FiniteStateAutomaton {
        private readonly ParsingState[] states;

        /// <summary>
        /// Initializes a new instance of the <see cref="ParsingAutomaton"/> class.
        /// </summary>
        /// <param name="states">The states.</param>
        public ParsingAutomaton(ParsingState[] states) { this.states = states; }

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
            // The number is matched in its decimal text form, for example 42 becomes "42".
            return Send(input.ToString());
        }

        /// <summary>
        /// Sends a regex string to automaton.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <returns></returns>
        public Int32 Send(String token) {
            var curState = states[CurrentState];
            // When several patterns match, the order in which the Dictionary enumerates them
            // decides which one wins.
            foreach (KeyValuePair<String, Int32> pair in curState.Expressions) {
                if (Regex.IsMatch(token, pair.Key)) {
                    // found a matching token, move to new state 
                    CurrentState = pair.Value;
                    return states[CurrentState].Output;
                }
            }
            // if it is not a token, move empty transition
            CurrentState = curState.EmptyTransition;
            return states[CurrentState].Output;
        }

        /// <summary>
        /// Sends the specified char to automaton. First by using Specific values hashtable.
        /// This is more productive since we avoid calling a regex function to a token.
        /// If a value is not in the Specific values, than this function calls the Send(string)
        /// function and passes the char as string.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <returns></returns>
        public Int32 Send(Char token) {
            // if specific character is recognized, move to different state
            var curState = states[CurrentState];
            // Exact characters are tried before any regex, so a character listed here never
            // reaches the expressions.
            foreach (KeyValuePair<Char, Int32> pair in curState.SpecificCharacters) {
                if (token.Equals(pair.Key)) {
                    CurrentState = pair.Value;
                    return states[CurrentState].Output;
                }
            }
            // otherwise send char as regex
            return Send(token.ToString());
        }

        /// <summary>
        /// Creates a shallow copy of the automaton
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        /// All class members added in inherited classed will be copied.
        /// </remarks>
        public override FiniteStateAutomaton ShallowCopy() {
            // The copy shares the states array and starts in state 0.
            return new ParsingAutomaton(states);
        }
    }
}
