using System;
using System.Collections.Generic;

/// <summary>
/// A queue that gives back its items by priority, as a binary heap. With ascending true the lowest
/// priority comes out first, with false the highest; items of equal priority come out in the
/// order they went in. The class is global: in the namespace Utilities it would clash, for a file
/// that imports both, with System.Collections.Generic.PriorityQueue.
/// </summary>
public class PriorityQueue<TItem, TPriority> where TPriority : IComparable<TPriority>
{
	private struct Entry
	{
		public TItem item;
		public TPriority priority;
		public long order;
	}

	private List<Entry> m_heap = new List<Entry>();
	private bool m_ascending;
	private long m_nextOrder;

	public PriorityQueue(bool ascending)
	{
		m_ascending = ascending;
	}

	public bool IsEmpty()
	{
		return m_heap.Count == 0;
	}

	public void Enqueue(TItem item, TPriority priority)
	{
		Entry entry = new Entry();
		entry.item = item;
		entry.priority = priority;
		entry.order = m_nextOrder++;
		m_heap.Add(entry);

		// Sift the new entry up until its parent comes out before it.
		int index = m_heap.Count - 1;
		while (index > 0)
		{
			int parent = (index - 1) / 2;
			if (!ComesFirst(m_heap[index], m_heap[parent]))
			{
				break;
			}
			Swap(index, parent);
			index = parent;
		}
	}

	/// <summary>
	/// Removes and returns the item that comes out first; throws when the queue is empty.
	/// </summary>
	public TItem Dequeue()
	{
		if (m_heap.Count == 0)
		{
			throw new InvalidOperationException("The priority queue is empty.");
		}

		TItem first = m_heap[0].item;
		int last = m_heap.Count - 1;
		m_heap[0] = m_heap[last];
		m_heap.RemoveAt(last);

		// Sift the moved entry down below any child that comes out before it.
		int index = 0;
		while (true)
		{
			int left = index * 2 + 1;
			int right = left + 1;
			int best = index;
			if (left < m_heap.Count && ComesFirst(m_heap[left], m_heap[best]))
			{
				best = left;
			}
			if (right < m_heap.Count && ComesFirst(m_heap[right], m_heap[best]))
			{
				best = right;
			}
			if (best == index)
			{
				break;
			}
			Swap(index, best);
			index = best;
		}

		return first;
	}

	private bool ComesFirst(Entry a, Entry b)
	{
		int compare = a.priority.CompareTo(b.priority);
		if (!m_ascending)
		{
			compare = -compare;
		}
		return compare < 0 || (compare == 0 && a.order < b.order);
	}

	private void Swap(int a, int b)
	{
		Entry temp = m_heap[a];
		m_heap[a] = m_heap[b];
		m_heap[b] = temp;
	}
}
