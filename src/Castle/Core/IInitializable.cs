/*
 * Declares a single parameterless Initialize method for implementers to provide.
 */
namespace Castle.Core
{
	public interface IInitializable
	{
		void Initialize();
	}
}
