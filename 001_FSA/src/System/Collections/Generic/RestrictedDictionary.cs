#region Using Directives

using System;
using System.Runtime.Serialization;

#endregion

namespace System.Collections.Generic {
    /// <summary>
    /// Provides a strongly typed dictionary that enables filtering keys and values.
    /// </summary>
    /// <typeparam name="TKey">The type of the key.</typeparam>
    /// <typeparam name="TValue">The type of the value.</typeparam>
    public class RestrictedDictionary<TKey, TValue> : Dictionary<TKey, TValue> {
        /// <summary>
        /// A null predicate means no constraint.
        /// </summary>
        private Predicate<TKey> keyConstraint;
        private Predicate<TValue> valueConstraint;

        /// <summary>
        /// Initializes a new instance of the <see cref="RestrictedDictionary&lt;TKey, TValue&gt;" /> class.
        /// </summary>
        public RestrictedDictionary() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="RestrictedDictionary&lt;TKey, TValue&gt;" /> class.
        /// </summary>
        /// <param name="capacity">The capacity the new dictionary should have initially.</param>
        public RestrictedDictionary(Int32 capacity) : base(capacity) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="RestrictedDictionary&lt;TKey, TValue&gt;" /> class.
        /// </summary>
        /// <param name="comparer">The equality comparer to use when comparing keys of this type.</param>
        public RestrictedDictionary(IEqualityComparer<TKey> comparer) : base(comparer) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="RestrictedDictionary&lt;TKey, TValue&gt;" /> class.
        /// </summary>
        /// <param name="capacity">The capacity the new dictionary should have initially.</param>
        /// <param name="comparer">The equality comparer to use when comparing keys of this type.</param>
        public RestrictedDictionary(Int32 capacity, IEqualityComparer<TKey> comparer) : base(capacity, comparer) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="RestrictedDictionary&lt;TKey, TValue&gt;" /> class.
        /// </summary>
        /// <param name="dictionary">The dictionary to generate initial values from.</param>
        public RestrictedDictionary(IDictionary<TKey, TValue> dictionary) : base(dictionary) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="RestrictedDictionary&lt;TKey, TValue&gt;" /> class.
        /// </summary>
        /// <param name="dictionary">The dictionary to generate initial values from.</param>
        /// <param name="comparer">The equality comparer to use when comparing keys of this type.</param>
        /// <exception cref="T:System.ArgumentNullException">
        /// <paramref name="dictionary"/> is null.</exception>
        public RestrictedDictionary(IDictionary<TKey, TValue> dictionary, IEqualityComparer<TKey> comparer) : base(dictionary, comparer) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="RestrictedDictionary&lt;TKey, TValue&gt;" /> class.
        /// </summary>
        /// <param name="info">
        /// A <see cref="T:System.Runtime.Serialization.SerializationInfo" /> object containing the information required to serialize the <see cref="T:System.Collections.Generic.Dictionary`2" />.</param><param name="context">A <see cref="T:System.Runtime.Serialization.StreamingContext" /> structure containing the source and destination of the serialized stream associated with the <see cref="T:System.Collections.Generic.Dictionary`2" />.</param>
        protected RestrictedDictionary(SerializationInfo info, StreamingContext context) : 
            base(info, context) { }

        /// <summary>
        /// Gets or sets the key constraint.
        /// </summary>
        /// <value>The key constraint.</value>
        public Predicate<TKey> KeyConstraint {
            get { return keyConstraint; }
            set { keyConstraint = value; }
        }

        /// <summary>
        /// Gets or sets the value constraint.
        /// </summary>
        /// <value>The value constraint.</value>
        public Predicate<TValue> ValueConstraint {
            get { return valueConstraint; }
            set { valueConstraint = value; }
        }

        /// <summary>
        /// Adds the given key-value pair to this dictionary.
        /// </summary>
        /// <param name="key">The key of the element to add. The value cannot be null</param>
        /// <param name="value">The value of the element to add. The value can be null for reference types.</param>
        /// <exception cref="ArgumentException">key or value doesn't match constraints.</exception>
        public new void Add(TKey key, TValue value) {
            // The key is checked before the value, and both are checked before insertion, so a
            // rejected pair leaves the dictionary unchanged. Adding through an IDictionary or
            // Dictionary reference skips these checks because the members are hidden with "new".
            if (keyConstraint != null && !keyConstraint(key)) throw new ArgumentException("The key does not match required constraints.", "key");
            if (valueConstraint != null && !valueConstraint(value)) throw new ArgumentException("The value does not match required constraints.", "value");
            base.Add(key, value);
        }

        /// <summary>
        /// Gets or sets the value associated with the specified key.
        /// </summary>
        /// <param name="key">The key of the value to get or set.</param>
        /// <returns>
        /// The value associated with the specified key.
        /// </returns>
        /// <exception cref="T:System.ArgumentNullException">
        /// <paramref name="key"/> is null. </exception><exception cref="T:System.Collections.Generic.KeyNotFoundException">The property is retrieved and <paramref name="key"/> does not exist in the collection.</exception>
        /// <exception cref="ArgumentException">value doesn't constraints.</exception>
        public new TValue this[TKey key] {
            get { return base[key]; }
            set { if (valueConstraint != null && !valueConstraint(value)) throw new ArgumentException("The value does not match required constraints.", "value"); base[key] = value; }
        }
    }
}
