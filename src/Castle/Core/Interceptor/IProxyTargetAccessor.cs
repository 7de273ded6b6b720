/*
 * Declares two methods, returning a target object and an IInterceptor array.
 */
namespace Castle.Core.Interceptor
{
	public interface IProxyTargetAccessor
	{
		object DynProxyGetTarget();
		IInterceptor[] GetInterceptors();
	}
}
