/*
 * Enumerates property inspection modes: Undefined, None, All and DeclaredOnly.
 */
namespace Castle.Core
{
	public enum PropertiesInspectionBehavior
	{
		Undefined,
		None,
		All,
		DeclaredOnly,
	}
}
