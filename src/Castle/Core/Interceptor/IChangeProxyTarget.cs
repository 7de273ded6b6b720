/*
 * Declares one method that switches the invocation target to any object.
 */
namespace Castle.Core.Interceptor
{
	using System;

	public interface IChangeProxyTarget
	{
		void ChangeInvocationTarget(Object target);
	}
}
