/*
 * Enumerates seven lifestyle kinds, from Undefined through to PerWebRequest.
 */
namespace Castle.Core
{
	public enum LifestyleType
	{
		Undefined,
		Singleton,
		Thread,
		Transient,
		Pooled,
		Custom,
		PerWebRequest
	}
}
