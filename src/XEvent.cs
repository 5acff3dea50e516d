/// <summary>
/// An event: its name and the tree of its parameters.
/// </summary>
public class XEvent
{
	public static XEvent Empty = new XEvent("", new JsonTree());

	public string name;
	public JsonTree ps;

	public XEvent(string name, JsonTree ps)
	{
		this.name = name;
		this.ps = ps ?? new JsonTree();
	}

	public static XEvent Create(string name, params object[] keyValuePairs)
	{
		return new XEvent(name, JsonTree.Create(keyValuePairs));
	}
}
