/// <summary>
/// A listener's callback: EventController calls it with the fired event.
/// </summary>
public delegate void CsCallbackFunc(XEvent e);
