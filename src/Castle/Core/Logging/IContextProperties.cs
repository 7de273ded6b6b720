namespace Castle.Core.Logging
{
	/// <summary>
	/// Servic interface over the collection of properties
	/// that make the context of a given logger.
	/// </summary>
	public interface IContextProperties
	{
		/// <summary>
		/// Values are typed object, so readers must cast whatever the key returns.
		/// </summary>
		object this[string key] { get; set; }
	}
}
