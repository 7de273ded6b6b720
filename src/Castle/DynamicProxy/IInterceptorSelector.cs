/*
 * Chooses an IInterceptor array for a given type and method from the supplied candidate
 * interceptors.
 */
namespace Castle.DynamicProxy
{
	using System;
	using System.Reflection;

	using Castle.Core.Interceptor;

	public interface IInterceptorSelector
	{
		IInterceptor[] SelectInterceptors(Type type, MethodInfo method, IInterceptor[] interceptors);
	}
}
