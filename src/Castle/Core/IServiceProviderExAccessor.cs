/*
 * Exposes an IServiceProviderEx through a single read-only ServiceProvider property.
 */
namespace Castle.Core
{
	public interface IServiceProviderExAccessor
	{
		IServiceProviderEx ServiceProvider { get; }
	}
}
