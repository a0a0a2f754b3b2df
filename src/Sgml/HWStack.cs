/*
 * A growable stack that keeps popped objects in their slots so later pushes can reuse them. Push
 * grows the array by the fixed step when full, then returns whatever sits in the next slot (null
 * on first use), which the caller fills through the indexer. Pop returns the new top, or null when
 * empty.
 */
using System;

namespace Sgml
{
    class HWStack
    {
        private object[] m_items;
        private int m_size;
        private int m_count;
        private int m_growth;

        public HWStack(int growth)
        {
            m_growth = growth;
        }
        public int Count
        {
            get { return m_count; }
            set { m_count = value; }
        }
        public int Size
        {
            get { return m_size; }
        }
        public object this[int i]
        {
            get
            {
                // Checks against the allocated size, not Count, so popped slots stay readable;
                // indexes outside that range give null.
                if (i < 0 || i >= m_size)
                    return null;
                return m_items[i];
            }
            set { m_items[i] = value; }
        }
        public object Pop()
        {
            m_count--;
            if (m_count > 0)
                return m_items[m_count - 1];
            return null;
        }
        public object Push()
        {
            if (m_count == m_size)
            {
                int newSize = m_size + m_growth;
                object[] newItems = new object[newSize];
                if (m_items != null)
                    Array.Copy(m_items, newItems, m_size);
                m_size = newSize;
                m_items = newItems;
            }
            return m_items[m_count++];
        }

        public void RemoveAt(int i)
        {
            m_items[i] = null;
            // Example: with Count 3, RemoveAt(0) copies slots 1 and 2 into 0 and 1.
            Array.Copy(m_items, i + 1, m_items, i, m_count - i - 1);
            m_count--;
        }
    }
}
