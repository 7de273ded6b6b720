/*
 * Declares one method that takes a ComponentModel through SetInterceptedComponentModel.
 */
namespace Castle.Core.Interceptor
{
	public interface IOnBehalfAware
	{
		void SetInterceptedComponentModel(ComponentModel target);
	}
}
