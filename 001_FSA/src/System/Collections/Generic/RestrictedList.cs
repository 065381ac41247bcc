#region Using Directives

using System;

#endregion

namespace System.Collections.Generic {
    /// <summary>
    /// Provides a strongly typed list that enables filtering items by a certain constraint.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class RestrictedList<T> : List<T> {
        /// <summary>
        /// Null means no constraint and every item is accepted. These members hide the
        /// List&lt;T&gt; ones with "new", so calls made through a List&lt;T&gt; or IList&lt;T&gt;
        /// reference skip the check.
        /// </summary>
        private Predicate<T> itemConstraint;

        /// <summary>
        /// Initializes a new instance of the <see cref="RestrictedList&lt;T&gt;" /> class.
        /// </summary>
        public RestrictedList() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="RestrictedList&lt;T&gt;" /> class with same capacity as specified.
        /// </summary>
        /// <param name="capacity">The capacity the new list should have initially.</param>
        public RestrictedList(Int32 capacity) : base(capacity) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="RestrictedList&lt;T&gt;" /> class with content of given <code>IEnumerable&lt;T&gt;</code>.
        /// </summary>
        /// <param name="collection">The collection that gives initial values to this list.</param> <inheritdoc />
        public RestrictedList(IEnumerable<T> collection) : base(collection) { }

        /// <summary>
        /// Gets or sets the item constraint.
        /// </summary>
        /// <value>The item constraint.</value>
        public Predicate<T> ItemConstraint {
            get { return itemConstraint; }
            set { itemConstraint = value; }
        }

        /// <summary>
        /// Inserts an element into the <see cref="RestrictedList&lt;T&gt;"/> at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which item should be inserted.</param><param name="item">The object to insert.</param><exception cref="T:System.ArgumentException">The item provided does not match the constraints.</exception>
        public new void Insert(Int32 index, T item) {
            // The check runs before the base call, so a rejected item leaves the list unchanged.
            if (itemConstraint != null && !itemConstraint(item))
                throw new ArgumentException("The item does not match required constraints.", "item");
            base.Insert(index, item);
        }

        /// <summary>
        /// Inserts the elements of a collection into the <see cref="RestrictedList&lt;T&gt;"/> at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which the new elements should be inserted.</param>
        /// <param name="items">The collection whose elements should be inserted into the <see cref="RestrictedList&lt;T&gt;"/>. The collection itself cannot be null, but it can contain elements that are null.</param>
        /// <exception cref="T:System.ArgumentException">One of the items in provided collection does not match the constraints.</exception>
        public new void InsertRange(Int32 index, IEnumerable<T> items) {
            // Every item is checked before any is added, so one rejected item leaves the list
            // unchanged. The sequence is enumerated twice, once here and again in InsertRange, so it
            // must yield the same items both times.
            foreach (T t in items)
                if (itemConstraint != null && !itemConstraint(t))
                    throw new ArgumentException("One of the items does not match required constraints.", "items");
            base.InsertRange(index, items);
        }

        /// <summary>
        /// Gets or sets the element at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the element to get or set.</param><returns>
        /// The element at the specified index.</returns><exception cref="T:System.ArgumentOutOfRangeException">
        /// <paramref name="index"/> is less than 0.-or-<paramref name="index"/> is equal to or greater than <see cref="P:System.Collections.Generic.List`1.Count"/>.</exception>
        /// <exception cref="ArgumentException">The value provided does not match the constraints.</exception>
        public new T this[Int32 index] {
            get { return base[index]; }
            set {
                if (itemConstraint != null && !itemConstraint(value))
                    throw new ArgumentException("The item does not match required constraints.", "item");
                base[index] = value;
            }
        }
    }
}
