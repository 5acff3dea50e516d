// Stand-in for UnityEngine.TextAsset (Unity engine): a text file loaded by Resources.Load.
using System.Text;

namespace UnityEngine {
	public class TextAsset : Object {
		readonly byte[] m_bytes;

		internal TextAsset(string name, byte[] bytes) {
			this.name = name;
			m_bytes = bytes;
		}

		public byte[] bytes { get { return m_bytes; } }
		public string text { get { return new UTF8Encoding(false).GetString(m_bytes).TrimStart('\uFEFF'); } }
	}
}
