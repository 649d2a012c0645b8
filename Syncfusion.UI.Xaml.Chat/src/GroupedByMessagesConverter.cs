/*
 * Keeps live views of a message source. SortedMessages keeps IMessage items ordered by timestamp,
 * with an optional header item first; the ordering lives in a private SortedList, and the
 * collection itself mirrors that order. InternalMessages groups items into GroupedMessages buckets
 * by a key function. Both subscribe to the source's CollectionChanged when it has one, and both
 * use flags so that changes they cause themselves are not handled twice.
 */
using Syncfusion.Windows.Tools.Controls;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace Syncfusion.UI.Xaml.Chat
{
    /// <summary>
    /// An observable bucket of items plus the key they were grouped under; the key is fixed at
    /// construction.
    /// </summary>
    class GroupedMessages<TKey, TItem> : ObservableCollection<TItem>
    {
        #region Constructor

        /// <summary>
        /// The base constructor fills this collection from i, so later changes to i do not reach
        /// the group.
        /// </summary>
        public GroupedMessages(TKey k, IEnumerable<TItem> i)
            : base(i)
        {
            key = k;
        }
        #endregion

        #region Fields
        TKey key;
        #endregion

        #region Public Properties

        public TKey Key
        {
            get
            {
                return key;
            }
        }

        #endregion
    }

    /// <summary>
    /// Orders messages by DateTime using the given comparer and tracks the source's changes. When a
    /// header is present it always stays at index 0.
    /// </summary>
    internal class SortedMessages : ObservableCollection<IMessage>
    {
        #region Constructor
        /// <summary>
        /// The header is added before any message, so add() sees it and offsets every insert
        /// position by one.
        /// </summary>
        public SortedMessages(IEnumerable src, IComparer<DateTime> comparer, SfAIAssistView sfAIAssistView)
        {
          
            if (sfAIAssistView.BannerTemplate != null)
            {
                var item = new HeaderItem();
                item.DateTime = DateTime.MinValue;
                this.Add(item);
            }

            // The sorted list holds only messages, keyed by their possibly adjusted timestamps;
            // the header is never in it.
            items = new SortedList<DateTime, IMessage>(comparer);
            source = src;
            // The source is typed as plain IEnumerable, so only the elements that are IMessage are
            // taken.
            source.OfType<IMessage>().ToList().ForEach(m => add(m));

            if (src is INotifyCollectionChanged)
                (src as INotifyCollectionChanged).CollectionChanged += this.ExternalCollectionChanged;

            if (sfAIAssistView != null)
                sfAIAssist = sfAIAssistView;
        }
        #endregion

        #region Private Methods 

        /// <summary>
        /// After any handled change, the parent's request-cancelled flag is reset and its
        /// stop-response presenter is collapsed.
        /// </summary>
        private void ExternalCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Stops re-entry while this handler is running.
            if (internalChange)
                return;
            internalChange = true;

            // Reset clears both the sorted keys and this view; a header item is put back first.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                var header = this.FirstOrDefault() as HeaderItem;
                this.items.Clear();
                this.Clear();
                if (header != null)
                    this.Add(header);
            }

            if (e.NewItems != null)
                foreach (var m in e.NewItems) this.add(m as IMessage);
            // Removal finds the stored entry by value, not by timestamp, because add() may have
            // shifted the key.
            if (e.OldItems != null)
                foreach (var m in e.OldItems)
                {
                    var message = m as IMessage;
                    this.items.RemoveAt(items.IndexOfValue(message));
                    this.Remove(message);
                }
            internalChange = false;
            sfAIAssist.IsRequestCancelled = false;
            sfAIAssist.stopResponsePresenter.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Equal timestamps are made unique by adding one tick until the key is free. For example,
        /// two messages at 10:00:00 are stored at 10:00:00 and at 10:00:00 plus one tick, in
        /// arrival order.
        /// </summary>
        private void add(IMessage message)
        {
            var d = message.DateTime;
            while (items.ContainsKey(d))
            {
                d = d.AddTicks(1);
            }

            items.Add(d, message);
            // The sorted position is shifted by one when a header item is placed first. The
            // last key appends.
            int index = items.IndexOfKey(d) + (this.FirstOrDefault() is HeaderItem ? 1 : 0);
            // For example, with a header and three messages, a fourth key that sorts last has
            // IndexOfKey 3; the header adds 1, so index 4 equals Count and the message is
            // appended.
            if (index == this.Count)
            {
                this.Add(message);
            }
            else
            {
                this.Insert(index, message);
            }
        }
        #endregion

        #region Fields
        IEnumerable source;
        bool internalChange = false;
        SortedList<DateTime, IMessage> items;
        SfAIAssistView sfAIAssist;
        #endregion
    }

    /// <summary>
    /// Groups source items by getKey, with groups and members ordered by the sort function. It can
    /// also push its own Add and Remove calls back into the source list.
    /// </summary>
    internal class InternalMessages<TKey, TItem> : ObservableCollection<GroupedMessages<TKey, TItem>>
    {

        #region Constructor
        public InternalMessages(IEnumerable src, Func<TItem, TKey> s, Func<TItem, TKey> g)
        {
            getKey = g;
            source = src;
            sort = s;
            this.Init();
            if (src is INotifyCollectionChanged)
                (src as INotifyCollectionChanged).CollectionChanged += ExternalCollectionChanged;
        }
        #endregion

        #region Internal Methods

        /// <summary>
        /// Builds the groups again from the whole source. internalChange is set during the rebuild.
        /// </summary>
        private void Init()
        {
            this.Clear();
            this.internalChange = true;
            // Items are sorted first and then grouped, so each group keeps the sort order and
            // groups appear in order of their first item.
            foreach (var g in source.OfType<TItem>().OrderBy(sort).GroupBy(getKey))
            {
                var list = new ObservableCollection<TItem>();
                foreach (var m in g) list.Add(m);

                this.Add(new GroupedMessages<TKey, TItem>(g.Key, list));
            }
            this.internalChange = false;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// An item whose key matches an existing group is appended to that group. A new key adds a
        /// group and then rebuilds all groups through Init.
        /// </summary>
        public void Add(TItem item)
        {
            this.internalChange = true;
            var key = getKey(item);
            var existing = this.FirstOrDefault(m => m.Key.Equals(key));
            if (existing != null)
            {
                existing.Add(item);
            }
            else
            {
                existing = new GroupedMessages<TKey, TItem>(key, new ObservableCollection<TItem>() { item });
                this.Add(existing);

                this.Init();
            }
            // srcChange is true only while a source event is being handled, so items that come
            // from the source are not added to it a second time.
            if (!srcChange)
                (source as IList).Add(item);
            this.internalChange = false;
        }

        /// <summary>
        /// The item is removed from its group and then from the source list, which must implement
        /// IList.
        /// </summary>
        public void Remove(TItem item)
        {
            this.internalChange = true;
            var key = getKey(item);
            var existing = this.FirstOrDefault(m => m.Key.Equals(key));
            if (existing != null)
            {
                existing.Remove(item);
            }
            else
            {
                // Thrown when no group has the item's key.
                throw new InvalidOperationException("Item does not exist");
            }
            (source as IList).Remove(item);
            this.internalChange = false;
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Replace and Move are handled as removing the old items and then adding the new ones.
        /// </summary>
        private void ExternalCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            srcChange = true;
            // Events raised by this class's own writes to the source arrive while internalChange
            // is set and are ignored.
            if (this.internalChange) { srcChange = false; return; }

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                    if (e.OldItems != null)
                    {
                        foreach (var m in e.OldItems)
                        {
                            Remove((TItem)m);
                        }
                    }
                    if (e.NewItems != null)
                    {
                        foreach (var m in e.NewItems)
                        {
                            Add((TItem)m);
                        }
                    }

                    break;
                // Reset clears the groups and rebuilds them from the source's current contents.
                case NotifyCollectionChangedAction.Reset:
                    this.Clear();
                    this.Init();
                    break;
            }
            srcChange = false;
        }
        #endregion

        #region Fields

        IEnumerable source;
        Func<TItem, TKey> getKey;
        Func<TItem, TKey> sort;
        bool internalChange = false, srcChange = false;

        #endregion

    }
}
