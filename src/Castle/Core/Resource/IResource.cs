namespace Castle.Core.Resource
{
	using System;
	using System.IO;
	using System.Text;

	/// <summary>
	/// Takes no arguments, so each call alone decides which stream it returns.
	/// </summary>
	public delegate Stream StreamFactory();

	/// <summary>
	/// <para>
	/// The goal of this interface is to make Resources pluggable
	/// objects that can be complemented as needed with only require
	/// an implementation of <see cref="IResource" /> 
	/// </para>
	/// <para>
	/// One other purpose is to allow integration with utilities like
	/// Spring.NET. 
	/// </para>
	/// </summary>
	public interface IResource : IDisposable
	{
		/// <summary>
		/// Gets a stream reader for the properties file
		/// </summary>
		TextReader GetStreamReader();

		/// <summary>
		/// Gets a stream reader for the properties file
		/// obeying the specified encoding text
		/// </summary>
		TextReader GetStreamReader(Encoding encoding);

		/// <summary>
		/// The result is a separate IResource and therefore IDisposable in its own right.
		/// </summary>
		IResource CreateRelative(string relativePath);

		string FileBasePath { get; }
	}

}
