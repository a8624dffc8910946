/*
 * Adds a batch of items with one set of notifications instead of one per item. AddRange writes
 * straight into the inner Items list, which raises nothing, then reports Count and the indexer as
 * changed and sends a single Reset. Null input throws before anything is added; an empty sequence
 * still sends all three notifications.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace officer_tool
{
    public class ObservableRangeCollection<T> : ObservableCollection<T>
    {
        private const string CountString = "Count";
        private const string IndexerName = "Item[]";

        public void AddRange(IEnumerable<T> items)
        {
            if (items == null)
            {
                throw new ArgumentNullException(nameof(items));
            }

            foreach (var item in items)
            {
                Items.Add(item);
            }

            InvokeCollectionChangedEvent();
        }

        private void InvokeCollectionChangedEvent()
        {
            OnPropertyChanged(CountString);
            OnPropertyChanged(IndexerName);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        private void OnPropertyChanged(string propertyName)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }
    }
}
