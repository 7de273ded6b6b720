/*
 * Declares one parameterless Recycle method; implementers supply all its behavior.
 */
namespace Castle.Core
{
	public interface IRecyclable
	{
		void Recycle();
	}
}
