/*
 * Checks that the restricted collections run their constraint delegates on every way of adding or
 * replacing an item, throwing ArgumentException for a refused one and leaving the contents
 * unchanged.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using Xunit;

#endregion

namespace FSA.Tests {
    /// <summary>
    /// Tests of RestrictedDictionary and RestrictedList.
    /// </summary>
    public class CollectionTests {
        [Fact]
        public void RestrictedDictionaryChecksConstraintsAndStoresAcceptedValues() {
            var dictionary = new RestrictedDictionary<String, Int32> { KeyConstraint = k => k.Length == 1, ValueConstraint = v => v > 0 };
            dictionary.Add("a", 1);
            Assert.Throws<ArgumentException>(() => dictionary.Add("bb", 1));
            Assert.Throws<ArgumentException>(() => dictionary.Add("b", 0));
            dictionary["a"] = 5;
            // The refused assignment keeps the earlier value 5.
            Assert.Throws<ArgumentException>(() => dictionary["a"] = 0);
            Assert.Equal(5, dictionary["a"]);
            Assert.Single(dictionary);
        }

        [Fact]
        public void RestrictedListChecksConstraintAndInsertsAtTheIndex() {
            // The initializer sets the constraint after the constructor has copied 1 and 2, so
            // those items are in place before any constraint exists.
            var list = new RestrictedList<Int32>(new[] { 1, 2 }) { ItemConstraint = i => i > 0 };
            list.Insert(0, 9);
            list.InsertRange(1, new[] { 7, 8 });
            list[4] = 5;
            Assert.Throws<ArgumentException>(() => list.Insert(0, 0));
            // The 0 refuses the whole range, so 3 is not inserted either.
            Assert.Throws<ArgumentException>(() => list.InsertRange(0, new[] { 3, 0 }));
            Assert.Throws<ArgumentException>(() => list[0] = -1);
            // 9 goes first, 7 and 8 go in at index 1, and index 4, which held 2, becomes 5.
            Assert.Equal(new[] { 9, 7, 8, 1, 5 }, list);
        }
    }
}
