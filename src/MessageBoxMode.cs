/// <summary>
/// The buttons of a message box.
/// </summary>
public enum MessageBoxMode
{
	OK,
	OK_CANCEL,
}
