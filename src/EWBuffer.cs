/*
 * Serializable data pairing a buffer name with a list of attribute and index entries.
 */
using System;

[Serializable]
public class EWBuffer
{
	[Serializable]
	public class BufferInfo
	{
		public EW_BUFFER_ATTRIBUTES _bufferAtt;

		public int _bufferIdx;
	}

	public string _bufferName;

	public EWBuffer.BufferInfo[] _bufferInfoList;
}
