/*
 * Adds items to an ObservableCollection one at a time, so observers get one change notification
 * per item.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace VELNENIX
{
    public static class ObservableExtensions
    {

        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
                collection.Add(item);
        }

    }
}
