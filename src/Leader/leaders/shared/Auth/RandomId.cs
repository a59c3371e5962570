/*
 * Hands out random identifiers that stay stable per key object for the life of one RandomId
 * instance. Each instance keeps its own dictionary from key to id. The first request for a key
 * builds an id that is not already issued by that instance and caches it, and later requests
 * return the cached id. The class is registered as transient, so every resolution starts with an
 * empty cache.
 */
using System.Collections.Generic;
using System.Security.Cryptography;

namespace System
{
    public class RandomId
    {
        /// <summary>
        /// Created lazily on the first indexer read and also used as the lock object.
        /// </summary>
        Dictionary<object, string> _values;

        /// <summary>
        /// Get unique RandomId based on object.
        /// </summary>
        public string this[object key, int length = 20]
        {
            get
            {
                if (_values == null)
                    _values = new Dictionary<object, string>();

                // A null key is stored under the dictionary itself, so every null request shares
                // one id.
                var cacheKey = key ?? _values;

                lock (_values)
                {
                    // A cached id is returned even when a different length is asked for, so the
                    // first length used for a key wins.
                    if (_values.TryGetValue(cacheKey, out string id))
                        return id;

                    // Lengths below 5 are raised to 5. For example, rid["x", 3] yields one letter
                    // followed by four letters or digits.
                    if (length < 5)
                        length = 5;

                    for (int i = 0; i < 100; i++)
                    {
                        id = RandomValue.GetRandomString(1, "abcdefghijklmnopqrstuvwxyz") +
                            RandomValue.GetRandomString(length - 1, "abcdefghijklmnopqrstuvwxyz0123456789");

                        // An id already issued to another key is rejected and a new one is drawn.
                        if (_values.ContainsValue(id))
                            continue;

                        return _values[cacheKey] = id;
                    }
                    // After 100 collisions the key's text is returned and not cached, so a later
                    // call tries again.
                    return cacheKey.ToString();
                }
            }
        }

    }
}
