// Stand-in for EventHandlerFunction (Stan's Assets Android Native plugin): a listener of a named plugin event.
public delegate void EventHandlerFunction();
