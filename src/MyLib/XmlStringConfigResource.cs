using System;
using System.Text;
using System.IO;

using Castle.Core.Resource;

namespace MyLib
{
    /// <summary>
    /// A Castle resource over XML held in a string, with no file behind it.
    /// </summary>
    class XmlStringConfigResource : AbstractResource
    {
        private string _xml;
        public XmlStringConfigResource(string xml)
        {
            this._xml = xml;
        }

        /// <summary>
        /// Gets a <see cref="T:System.IO.TextReader"/> for accessing 
        /// the string that was passed into the constructor.
        /// </summary>
        /// <returns>The stream reader for the URI.</returns>
        public override TextReader GetStreamReader()
        {
            // Each call returns a new reader positioned at the start of the string.
            return new StringReader(_xml);
        }

        /// <summary>
        /// Gets a <see cref="T:System.IO.TextReader"/> for accessing 
        /// the string that was passed into the constructor applying the supplied encoding.
        /// </summary>
        /// <param name="encoding">The encoding to be used</param>
        /// <exception cref="NotSupportedException">This method is not supported in this implementation!</exception>
        /// <returns>The stream reader for the URI.</returns>
        public override TextReader GetStreamReader(Encoding encoding)
        {
            // The XML is already held as a string, so there are no bytes to decode with an
            // encoding.
            throw new NotSupportedException("Encoding is not supported");
        }

        /// <summary>
        /// Creates a new <see cref="T:Castle.Core.Resource.ConfigResource"/> using the specified relative path
        /// </summary>
        /// <param name="relativePath">A relative path to a resource to be loaded from this resource's path.</param>
        /// <returns>A <see cref="T:Castle.Core.Resource.ConfigResource"/> instance.</returns>
        public override IResource CreateRelative(string relativePath)
        {
            // relativePath goes to ConfigResource unchanged. It is not resolved against this
            // resource.
            return new ConfigResource(relativePath);
        }
    }
}
