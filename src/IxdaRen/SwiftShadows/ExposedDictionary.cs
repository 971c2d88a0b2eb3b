using System.Collections.Generic;

namespace IxdaRen.SwiftShadows.Internal {
    /// <summary>
    /// Dictionary keyed with the given comparer.
    /// </summary>
    public class ExposedDictionary<TKey, TValue> : Dictionary<TKey, TValue> {
        public ExposedDictionary(IEqualityComparer<TKey> comparer) : base(comparer) {
        }
    }
}
