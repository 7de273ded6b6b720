namespace Castle.Core.Logging
{
	using System;

	/// <summary>
	/// Extends the <see cref="ILoggerFactory"/> interface allowing a finer
	/// control over context informations.
	/// </summary>
	public interface IExtendedLoggerFactory : ILoggerFactory
	{
		/// <summary>
		/// new hides the base Create overloads, so callers holding this interface receive
		/// IExtendedLogger.
		/// </summary>
		new IExtendedLogger Create(Type type);

		new IExtendedLogger Create(Type type, LoggerLevel level);

		new IExtendedLogger Create(string name);

		new IExtendedLogger Create(string name, LoggerLevel level);
	}
}
