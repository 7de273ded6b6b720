namespace Castle.Core.Logging
{
	/// <summary>
	/// Extends the basic <see cref="ILogger"/> service by 
	/// offering access to the context properties and stacks.
	/// </summary>
	public interface IExtendedLogger : ILogger
	{
		/// <summary>
		/// Thread and global scopes are kept apart behind the same interface.
		/// </summary>
		IContextProperties ThreadProperties { get; }
		IContextProperties GlobalProperties { get; }

		IContextStacks ThreadStacks { get; }
	}
}
