/*
 * Enumerates two lifecycle step kinds: commission and then decommission.
 */
namespace Castle.Core
{
	public enum LifecycleStepType
	{
		Commission,
		Decommission
	}
}
