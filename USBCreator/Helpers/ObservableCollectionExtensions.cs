using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace USBCreator.Helpers
{
    public static class ObservableCollectionExtensions
    {
        /// <summary>
        /// Reorders the collection in place by the key, so bound lists follow.
        /// </summary>
        public static void Sort<T, TKey>(this ObservableCollection<T> collection, Func<T, TKey> keySelector)
        {
            T[] sorted = collection.OrderBy(keySelector).ToArray();
            for (int i = 0; i < sorted.Length; ++i)
            {
                collection.Move(collection.IndexOf(sorted[i]), i);
            }
        }
    }
}
