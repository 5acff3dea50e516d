using System.Collections.Generic;
using System.Text;

/// <summary>
/// Helpers for building texts from JsonTrees: StringBuilders lent from a pool.
/// </summary>
public static class JsonTreeEx
{
	static Stack<StringBuilder> s_sbPool = new Stack<StringBuilder>();

	public static StringBuilder AllocateSB()
	{
		return s_sbPool.Count > 0 ? s_sbPool.Pop() : new StringBuilder();
	}

	/// <summary>
	/// Gives the builder back, emptied.
	/// </summary>
	public static void FreeSB(StringBuilder sb)
	{
		sb.Length = 0;
		s_sbPool.Push(sb);
	}
}
