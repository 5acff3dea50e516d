/// <summary>
/// The answer to a request: the request's url and tree, the error ("ok" on success) and the
/// reply's result tree.
/// </summary>
public delegate void RequestCallback(string url, JsonTree req, string error, JsonTree res);
