/*
 * Describes a graph node that exposes its adjacent vertices as an array.
 */
namespace Castle.Core
{
	public interface IVertex
	{
		IVertex[] Adjacencies { get; }
	}
}
