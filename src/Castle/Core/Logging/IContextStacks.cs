namespace Castle.Core.Logging
{
	/// <summary>
	/// Service interface that abstracts the Nested Diagnostics Context objects.
	/// </summary>
	public interface IContextStacks
	{
		/// <summary>
		/// Get-only indexer: stacks are looked up by key and never assigned through it.
		/// </summary>
		IContextStack this[string key] { get; }
	}
}
