/*
 * Declares paired parameterless Start and Stop methods for implementers to define.
 */
namespace Castle.Core
{
	public interface IStartable
	{
		void Start();
		void Stop();
	}
}
