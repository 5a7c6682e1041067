/*
 * Keeps an observable list in step with a Visual Basic Collection that maps string keys to the
 * same items. Only Add(string, T), Remove(string) and ClearAll change both sides, and the keyed
 * add inserts into the list through the application dispatcher, whose Invoke runs synchronously.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;

namespace NorlaFen
{
    public class ObservableCollectionKeys<T> : System.Collections.ObjectModel.ObservableCollection<T>
    {
        public Microsoft.VisualBasic.Collection Keys;

        public ObservableCollectionKeys() : base()
        {
            Keys = new Microsoft.VisualBasic.Collection();
        }

        /// <summary>
        /// Items copied from the source sequence enter the list with no keys, so ContainsKey and
        /// the string indexer cannot find them.
        /// </summary>
        public ObservableCollectionKeys(IEnumerable<T> collection) : base(collection)
        {
            Keys = new Microsoft.VisualBasic.Collection();
        }
        public bool ContainsKey(string key)
        {
            if (key == null)
            {
                return false;
            }

            return Keys.Contains(key);
        }
        private void addItem(T value)
        {
            addItemDelegate addDelegate = addItemDelegateSub;
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, addDelegate, value);
        }
        private delegate void addItemDelegate(T value);
        private void addItemDelegateSub(T value)
        {
            Add(value);
        }
        public void Add(string key, T value)
        {
            addItem(value);
            // The key is stored after the list insert, so a key already in Keys throws here with
            // the item already listed.
            Keys.Add(value, key);
        }
        public T this[string key]
        {
            get
            {
                return (T)Keys[key];
            }
        }
        public void Remove(string key)
        {
            // The item is looked up by key first, so a missing key throws before either side
            // changes.
            Remove((T)Keys[key]);
            Keys.Remove(key);
        }
        public void ClearAll()
        {
            Clear();
            Keys.Clear();
        }
    }
}
