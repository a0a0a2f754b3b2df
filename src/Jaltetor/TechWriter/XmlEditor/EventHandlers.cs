/*
 * Delegate signatures for the editor's events. Each one pairs the sender with an argument type
 * specific to that event, so handlers for navigation, ready state, UI updates, keys, shortcuts,
 * paste and selection changes each receive their own typed data.
 */
namespace Jaltetor.TechWriter.XmlEditor
{
	public delegate void HtmlNavigateEventHandler(object sender, HtmlNavigateEventArgs e);
	public delegate void BeforeNavigateEventHandler(object sender, BeforeNavigateEventArgs e);
	public delegate void ReadyStateChangedHandler(object sender, ReadyStateChangedEventArgs e);
	public delegate void UpdateUIHandler(object sender, UpdateUIEventArgs e);
	public delegate void HtmlKeyPressHandler(object sender, HtmlKeyPressEventArgs e);
	public delegate void HtmlEventHandler(object sender, HtmlEventArgs e);
	public delegate void BeforeShortcutEventHandler(object sender, BeforeShortcutEventArgs e);
	public delegate void BeforePasteHandler(object sender, BeforePasteArgs e);
	public delegate void SelectionChangedHandler(object sender, SelectionChangedEventArgs e);
}
