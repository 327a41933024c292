using System.Collections.Generic;

namespace VelveZo.Models
{
    /// <summary>
    /// Extension helpers for collections.
    /// </summary>
    public static class Extensions
    {
        // Add value to key only if the key does not already exist. 
        // Returns true if add value succeeds and false if it's a no-op.
        public static bool AddWithCheck<TKey, TValue>(this SortedList<TKey, TValue> sortedList, TKey key, TValue value)
        {
            bool r = false;
            // SortedList.Add throws on a duplicate key, so the check makes repeated adds a no-op
            // instead of an exception.
            if (!sortedList.ContainsKey(key))
            {
                sortedList.Add(key, value);
                r = true;
            }
            
            return r;
        }
    }
}
