/// <summary>
/// The data all players share (the nations...), as the login reply gives it.
/// </summary>
public class GlobalDataMgr
{
	static GlobalDataMgr s_instance = new GlobalDataMgr();

	JsonTree m_data = new JsonTree();

	public static GlobalDataMgr instance
	{
		get { return s_instance; }
	}

	public void SetData(JsonTree data)
	{
		m_data = data ?? new JsonTree();
	}

	/// <summary>
	/// The named part; empty when the server sent none.
	/// </summary>
	public JsonTree GetData(string key)
	{
		return m_data.GetSubJsonTree(key) ?? new JsonTree();
	}
}
