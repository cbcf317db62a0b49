/*
 * Thread-safe buffer of analytics events: every access to the list happens under one private lock,
 * and ToList hands out a copy so callers can iterate while other threads keep adding.
 */
using System.Collections.Generic;

namespace Garsatra.Analytics
{
    public class EventsHolder
    {
        private object lockobject;
        private List<object> events;

        public EventsHolder()
        {
            lockobject = new object();
            events = new List<object>();
        }

        public void Add(object item)
        {
            lock (lockobject)
            {
                events.Add(item);
            }
        }

        public void Clear()
        {
            lock (lockobject)
            {
                events.Clear();
            }
        }

        /// <summary>
        /// The result is only a snapshot; another thread may Add or Clear right after the lock is
        /// released.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                bool isEmpty = false;
                lock (lockobject)
                {
                    isEmpty = (events.Count == 0);
                }
                return isEmpty;
            }
        }

        /// <summary>
        /// Copies item by item under the lock; later Add or Clear calls do not change the returned
        /// list.
        /// </summary>
        public List<object> ToList()
        {
            List<object> copy = new List<object>();

            lock (lockobject)
            {
                foreach (var item in events)
                {
                    copy.Add(item);
                }
            }
            return copy;
        }
    }
}
