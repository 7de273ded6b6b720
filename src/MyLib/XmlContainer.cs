/*
 * Windsor container built from XmlInterpreter's parameterless default configuration source.
 */
using Castle.Windsor;
using Castle.Windsor.Configuration.Interpreters;

namespace MyLib
{
    internal class XmlContainer : WindsorContainer 
    {
        public XmlContainer()
            : base(new XmlInterpreter())
        {
        }
    }
}
