/*
 * Declares a Service method that receives a standard IServiceProvider argument.
 */
namespace Castle.Core
{
	using System;

	public interface IServiceEnabledComponent
	{
		void Service(IServiceProvider provider);
	}
}
