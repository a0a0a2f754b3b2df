namespace Jaltetor.TechWriter.XmlEditor
{
	/// <summary>
	/// What IOleCommandTarget.QueryStatus reports for one command; Unknown means the query failed.
	/// </summary>
	public enum CommandStatus
	{
		Unknown,
		Unsupported,
		Disabled,
		Enabled,
		EnabledAndToggledOn
	}
}
