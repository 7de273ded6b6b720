namespace Castle.Core.Logging
{
	/// <summary>
	/// Describes the loggin levels
	/// </summary>
	public enum LoggerLevel
	{
		/// <summary>
		/// Ordered by verbosity from Off (0) to Debug (5).
		/// </summary>
		Off,
		Fatal,
		Error,
		Warn,
		Info,
		Debug,
	}
}
