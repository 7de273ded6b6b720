namespace Castle.Core
{
	/// <summary>
	/// Describes how to reference a interceptor.
	/// </summary>
	public enum InterceptorReferenceType
	{
		/// <summary>
		/// Interface based references (weak)
		/// </summary>
		Interface,

		/// <summary>
		/// Key based references (strong)
		/// </summary>
		Key
	}
}
