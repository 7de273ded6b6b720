namespace Castle.Core.Logging
{
	using System;

	/// <summary>
	/// Service abstraction over access to <see cref="ILogger"/>
	/// implementations.
	/// </summary>
	public interface ILoggerFactory
	{
		/// <summary>
		/// Creates a new instance of a <see cref="ILogger"/>
		/// implementation accordingly to the <see cref="Type.FullName">type name</see>
		/// The returned instance must be ready to use
		/// </summary>
		/// <param name="type">the type to log messages for</param>
		/// <returns>An implementation of <see cref="ILogger"/></returns>
		ILogger Create(Type type);

		/// <summary>
		/// Creates a new instance of a <see cref="ILogger"/>
		/// implementation according to the <see cref="Type.FullName">type name</see>
		/// The returned instance must be ready to use
		/// </summary>
		/// <param name="type">the type to log messages for</param>
		/// <param name="level">the level for the logger, defaults to <c>Debug</c></param>
		/// <returns>An implementation of <see cref="ILogger"/></returns>
		ILogger Create(Type type, LoggerLevel level);

		/// <summary>
		/// Creates a new instance of a <see cref="ILogger"/>
		/// implementation using the specified name for the
		/// logger.
		/// </summary>
		/// <param name="name">the name to be assigned to the logger</param>
		/// <returns>An implementation of <see cref="ILogger"/></returns>
		ILogger Create(String name);


		/// <summary>
		/// Creates a new instance of a <see cref="ILogger"/>
		/// implementation according to the <see cref="Type.FullName">type name</see>
		/// The returned instance must be ready to use
		/// </summary>
		/// <param name="name">the name to be assigned to the logger</param>
		/// <param name="level">the level for the logger, defaults to <c>Debug</c></param>
		/// <returns>An implementation of <see cref="ILogger"/></returns>
		ILogger Create(String name, LoggerLevel level);
	}
}
