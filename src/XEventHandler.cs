/// <summary>
/// The signature of a handler that takes one XEvent and returns nothing.
/// </summary>
public delegate void XEventHandler(XEvent e);
