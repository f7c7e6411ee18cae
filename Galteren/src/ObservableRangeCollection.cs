/*
 * An ObservableCollection that can add many items with one change notification rather than one per
 * item.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Galteren {
    public class ObservableRangeCollection<T> : ObservableCollection<T> {
        public ObservableRangeCollection() : base() {
        }
        public ObservableRangeCollection(IEnumerable<T> collection) : base(collection) {
        }
        public ObservableRangeCollection(List<T> list) : base(list) {
        }

        public void AddRange(IEnumerable<T> range) {
            // Items go into the inner list directly, so no per-item event fires. The Count and
            // Item[] events and a single Reset then tell bindings to reread the whole list, even
            // for an empty range.
            foreach (var item in range) Items.Add(item);
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void Reset(IEnumerable<T> range) {
            Items.Clear();
            AddRange(range);
        }
    }
}
