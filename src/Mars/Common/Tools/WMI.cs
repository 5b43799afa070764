/*
 * Runs WMI queries and reads object properties. The helpers return either the first result or the
 * whole collection, and read a single value through a wrapper that turns failures into text.
 */
using System;
using System.Management;

namespace Mars.Common.Tools
{
    public static class WMI
    {
        /// <summary>
        /// Returns the first result, or null when the query matches nothing; the searcher,
        /// collection and enumerator are disposed before returning.
        /// </summary>
        public static ManagementObject GetFirstFromWMIQuery(string queryText)
        {
            using (var searcher = new ManagementObjectSearcher(queryText))
            using (var results = searcher.Get())
            using (var objEnumerator = results.GetEnumerator())
            {
                ManagementObject wmiObj = null;
                if (objEnumerator.MoveNext())
                    wmiObj = objEnumerator.Current as ManagementObject;

                return wmiObj;
            }
        }

        /// <summary>
        /// The caller receives the collection undisposed and owns it.
        /// </summary>
        public static ManagementObjectCollection GetAllFromWMIQuery(string queryText)
        {
            var searcher = new ManagementObjectSearcher(queryText);
            return searcher.Get();
        }

        /// <summary>
        /// Any exception from the indexer becomes a placeholder string, e.g. key "Caption" gives
        /// "[error while getting: Caption]", so callers get text instead of an exception.
        /// </summary>
        public static object SafeGetVal(ManagementObject mo, string key)
        {
            try
            {
                return mo[key];
            }
            catch
            {
                return String.Format("[error while getting: {0}]", key);
            }
        }
    }
}
