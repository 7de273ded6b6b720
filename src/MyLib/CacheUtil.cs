/*
 * Holds process-wide objects by key in a static Hashtable. ClearCache also calls ClearInstance on
 * DataAccess and ServiceContainer, so all three reset together.
 */
using System.Collections;

namespace MyLib
{
    public class CacheUtil
    {
        private static Hashtable _table = new Hashtable();

        public static void ClearCache()
        {
            DataAccess.ClearInstance();
            ServiceContainer.ClearInstance();
            _table = new Hashtable();            
        }

        public static void AddCache(object key, object value)
        {
            // Assigning through the indexer replaces any value already under the key. A key that
            // was never added reads back as null in GetCache.
            _table[key] = value;
        }

        public static object GetCache(object key)
        {
            return _table[key];
        }
    }
}
