/*
 * Enumerates three dependency kinds: service, parameter and service override.
 */
namespace Castle.Core
{
	public enum DependencyType
	{
		Service,
		Parameter,
		ServiceOverride
	}
}
