namespace Castle.Core.Internal
{
	/// <summary>
	/// Enumerated type for representing an vertex color in a
	/// directed graph.
	/// </summary>
	internal enum VertexColor
	{
		/// <summary>
		/// Does not apply for the presented vertex set
		/// </summary>
		NotInThisSet,

		/// <summary>
		/// No information about the state
		/// </summary>
		White,

		/// <summary>
		/// Currentely processing
		/// </summary>
		Gray,

		/// <summary>
		/// Processing is finished
		/// </summary>
		Black
	}
}
