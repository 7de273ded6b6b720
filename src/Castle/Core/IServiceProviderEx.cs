/*
 * Extends IServiceProvider with a generic GetService restricted to reference types.
 */
namespace Castle.Core
{
	using System;

	public interface IServiceProviderEx : IServiceProvider
    {
        T GetService<T>() where T : class;
    }
}
