/*
 * Defines a product type paired with a count, and a product type paired with a min/max range, each
 * with a read-only wrapper that forwards to the wrapped object. Both classes can be copied from
 * either their mutable form or their read-only form.
 */
using System;
using Newtonsoft.Json;

using Kiss.Utils;

namespace Kiss.Player {
    [Serializable]
    public class Products : ReadOnlyProvider<ProductsReadOnly> {
        public ProductType type;
        public ulong count;

        public Products() {}
        /// <summary>
        /// The other object must not be null, because its fields are read without a check.
        /// </summary>
        public Products(Products other) {
            type = other.type;
            count = other.count;
        }
        public Products(ProductsReadOnly other) {
            type = other.type;
            count = other.count;
        }
    }
    public class ProductsReadOnly : ReadOnlyBase<Products>
    {
        public ProductsReadOnly() {}

        public ProductType type {
            get { return _object.type; }
        }

        public ulong count {
            get { return _object.count; }
        }
    }

    [Serializable]
    public class ProductsRange : ReadOnlyProvider<ProductsRangeReadOnly> {
        /// <summary>
        /// Serialized under "productId" by Json.NET, not as "type".
        /// </summary>
        [JsonProperty("productId")]
        public ProductType type;

        /// <summary>
        /// Holds min at index 0 and max at index 1. The min and max properties read and write this
        /// array, so it must keep at least two elements.
        /// </summary>
        public int[] range = new int[2];

        public ProductsRange() {}
        public ProductsRange(ProductsRange other) {
            type = other.type;
            min = other.min;
            max = other.max;
        }
        public ProductsRange(ProductsRangeReadOnly other) {
            type = other.type;
            min = other.min;
            max = other.max;
        }

        public int min {
            get { return range[0]; }
            set { range[0] = value; }
        }

        public int max {
            get { return range[1]; }
            set { range[1] = value; }
        }
    }
    public class ProductsRangeReadOnly : ReadOnlyBase<ProductsRange>
    {
        public ProductsRangeReadOnly() {}

        public ProductType type {
            get { return _object.type; }
        }

        /// <summary>
        /// Returns the wrapped object's own array, so writing into it changes that ProductsRange.
        /// </summary>
        public int[] range {
            get { return _object.range; }
        }

        public int min {
            get { return _object.min; }
        }

        public int max {
            get { return _object.max; }
        }
    }
}
