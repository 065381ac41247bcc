#region Using Directives

using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

#endregion

namespace FSA {
    /// <summary>
    /// Provides super-class for moore/mealy table generators
    /// </summary>
    public class AsciiTableGenerator<TSymbol> {
        /// <summary>
        /// The default 127 covers character codes 0..126.
        /// </summary>
        private Int32 size = 127;
        private Dictionary<char, TSymbol> specificCharacters = new Dictionary<char, TSymbol>();
        private Dictionary<string, TSymbol> expressions = new Dictionary<string, TSymbol>();
        private TSymbol emptyTransition;

        /// <summary>
        /// Fills a range of the table with the given value.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="start">The start.</param>
        /// <param name="end">The end.</param>
        /// <param name="value">The value.</param>
        private static void SetRange(TSymbol[] table, Int32 start, Int32 end, TSymbol value) {
            for (Int32 i = start; i < end; i++) {
                table[i] = value;
            }
        }
        /// <summary>
        /// Generates the table.
        /// </summary>
        /// <returns>the generated table</returns>
        public TSymbol[] GenerateTable() {
            var table = new TSymbol[size];
            // Everything is filled with the fallback first, so later steps only overwrite.
            AsciiTableGenerator<TSymbol>.SetRange(table, 0, size, emptyTransition);
            // Expressions are applied in Dictionary order, and a later match overwrites an earlier
            // one.
            foreach (var pair in expressions) {
                var expr = pair.Key;
                var value = pair.Value;
                for (var i = 0; i < size; i++) {
                    var ch = (char)i;
                    // Each code is tested as a one-character string. For example, "[0-9]" sets
                    // entries 48..57.
                    if (Regex.IsMatch(ch.ToString(), expr)) {
                        table[i] = value;
                    }
                }
            }
            // Specific characters are applied last, so they override every expression.
            foreach (var pair in specificCharacters) {
                if (pair.Key < 0 || pair.Key >= this.size)
                    throw new ArgumentOutOfRangeException(String.Format("This FSA supports data of value up to {0}. Please set the Size property if you need larger triggers.", size));
                table[pair.Key] = pair.Value;
            }
            return table;
        }

        /// <summary>
        /// Gets or sets the size of table that is to be generated
        /// </summary>
        /// <value>The size.</value>
        /// <exception cref="ArgumentOutOfRangeException">value is smaller than 127 or value is larger than 256</exception>
        public Int32 Size {
            get { return this.size; }
            set {
                // The range 127..256 keeps every table able to hold codes 0..126.
                if (value < 127 || value > 256) throw new ArgumentOutOfRangeException("value", "The size of a table must be in range [127,256].");
                this.size = value;
            }
        }

        /// <summary>
        /// Gets or sets the empty transition.
        /// Any symbols that are not covered by all other means of table generation will
        /// use this one.
        /// </summary>
        /// <value>The empty transition.</value>
        public TSymbol EmptyTransition {
            get { return this.emptyTransition; }
            set { this.emptyTransition = value; }
        }

        /// <summary>
        /// Gets or sets the specific values. These values are of higher priority then the
        /// regular expressions. Use this for optimization if you know the next state by charcter
        /// instinctively.
        /// </summary>
        /// <value>The specific characters.</value>
        public Dictionary<Char, TSymbol> SpecificCharacters {
            get { return this.specificCharacters; }
            set { this.specificCharacters = value; }
        }

        /// <summary>
        /// Gets or sets the regular expressions. All known tokens that are covered by these expressions
        /// will raise the value. For example: expession[0-9]+ ==&gt; symbol1
        /// </summary>
        /// <value>The expressions.</value>
        public Dictionary<String, TSymbol> Expressions {
            get { return this.expressions; }
            set { this.expressions = value; }
        }
    }
}
