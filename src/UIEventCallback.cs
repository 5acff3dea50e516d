/// <summary>
/// A callback that takes one JsonTree result and returns nothing.
/// </summary>
public delegate void UIEventCallback(JsonTree result);
