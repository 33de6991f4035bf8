// Stand-in for the game's web backend: the in-memory records. A table hands out IDs from 1 up and
// keeps its records in ID order; a record is a set of text fields that keep the order in which
// they were first set.
using System.Collections.Generic;
using System.Globalization;

namespace WebService
{
	sealed class Record
	{
		public readonly ulong ID;
		readonly List<string> m_keys = new List<string>();
		readonly Dictionary<string, string> m_values = new Dictionary<string, string>();

		public Record(ulong id)
		{
			ID = id;
		}

		/// <summary>
		/// A field's text, or empty when it was never set.
		/// </summary>
		public string this[string key]
		{
			get
			{
				string value;
				return m_values.TryGetValue(key, out value) ? value : string.Empty;
			}
			set
			{
				if (!m_values.ContainsKey(key))
				{
					m_keys.Add(key);
				}
				m_values[key] = value ?? string.Empty;
			}
		}

		public List<string> Keys { get { return m_keys; } }

		public string IDText { get { return ID.ToString(CultureInfo.InvariantCulture); } }
	}

	sealed class Table
	{
		ulong m_lastID;
		readonly SortedDictionary<ulong, Record> m_records = new SortedDictionary<ulong, Record>();

		public Record Add()
		{
			Record record = new Record(++m_lastID);
			m_records.Add(record.ID, record);
			return record;
		}

		/// <summary>
		/// The record with this ID, or null.
		/// </summary>
		public Record Find(ulong id)
		{
			Record record;
			return m_records.TryGetValue(id, out record) ? record : null;
		}

		public bool Remove(ulong id)
		{
			return m_records.Remove(id);
		}

		public IEnumerable<Record> All { get { return m_records.Values; } }
	}
}
