// Stand-in for the networking plugin (the PhotonNetwork API): PhotonStream, the ordered values that
// OnPhotonSerializeView writes (on the owner) or reads (on the other clients).
using System.Collections.Generic;
using UnityEngine;

public class PhotonStream
{
	readonly bool m_write;
	readonly List<object> m_data;
	int m_readIndex;

	public PhotonStream(bool write, object[] incomingData)
	{
		m_write = write;
		m_data = incomingData == null ? new List<object>() : new List<object>(incomingData);
	}

	public bool isWriting { get { return m_write; } }
	public int Count { get { return m_data.Count; } }

	public void SendNext(object obj)
	{
		if (!m_write)
		{
			Debug.LogError("Error: you cannot write/send to this stream that you are reading!");
			return;
		}
		m_data.Add(obj);
	}

	public object ReceiveNext()
	{
		if (m_write)
		{
			Debug.LogError("Error: you cannot read this stream that you are writing!");
			return null;
		}
		if (m_readIndex >= m_data.Count)
		{
			Debug.LogError("Error: the stream has no more values to read (" + m_data.Count + " were sent).");
			return null;
		}
		return m_data[m_readIndex++];
	}
}
