/*
 * Declares a single Intercept method that receives an IInvocation to act on.
 */
namespace Castle.Core.Interceptor
{
	public interface IInterceptor
	{
		void Intercept(IInvocation invocation);
	}
}
