using System.Collections.Generic;

namespace Chameleon.DataObjects
{
    /// <summary>
    /// Lets net48 deconstruct dictionary entries in foreach, as newer frameworks do.
    /// </summary>
    public static class KeyValuePairExtensions
    {
        public static void Deconstruct<TKey, TValue>(this KeyValuePair<TKey, TValue> pair, out TKey key, out TValue value)
        {
            key = pair.Key;
            value = pair.Value;
        }
    }
}
