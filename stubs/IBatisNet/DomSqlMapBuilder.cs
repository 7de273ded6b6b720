// Stand-in for iBATIS.NET's configuration builder: reads a sqlMapConfig document into a mapper.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;
using System.Security;
using System.Text.RegularExpressions;
using System.Xml;
using IBatisNet.Common;
using IBatisNet.DataMapper.Configuration.Statements;
using IBatisNet.DataMapper.MappedStatements;

namespace IBatisNet.DataMapper.Configuration
{
    public class DomSqlMapBuilder
    {
        private static readonly string[] StatementKinds = { "select", "insert", "update", "delete", "statement" };

        private static readonly Dictionary<string, Type> Aliases = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
        {
            { "string", typeof(string) }, { "int", typeof(int) }, { "long", typeof(long) }, { "decimal", typeof(decimal) },
            { "double", typeof(double) }, { "bool", typeof(bool) }, { "DateTime", typeof(DateTime) }, { "Hashtable", typeof(Hashtable) }
        };

        public NameValueCollection Properties { get; set; }

        /// <summary>
        /// ${name} takes its value from Properties; the provider comes from the embedded providers file, the maps
        /// from each sqlMap's resource (a file under the application's base folder) or embedded ("Resource, Assembly").
        /// </summary>
        public ISqlMapper Configure(XmlDocument document)
        {
            XmlDocument config = new XmlDocument();
            config.XmlResolver = null;
            config.LoadXml(Regex.Replace(document.OuterXml, @"\$\{(\w+)\}", match =>
                SecurityElement.Escape(Properties == null ? null : Properties[match.Groups[1].Value]) ?? match.Value));

            XmlElement providers = (XmlElement)config.GetElementsByTagName("providers")[0];
            XmlDocument providersDocument = Load(null, providers.GetAttribute("embedded"));
            string providerName = ((XmlElement)config.GetElementsByTagName("provider")[0]).GetAttribute("name");
            DbProvider provider = null;
            foreach (XmlElement element in providersDocument.GetElementsByTagName("provider"))
            {
                // The enabled and default attributes are ignored here; iBATIS.NET only loads
                // enabled providers.
                if (element.GetAttribute("name") == providerName)
                    provider = new DbProvider(element);
            }
            if (provider == null)
                throw new ConfigurationException("There is no provider named '" + providerName + "'.");
            string connectionString = ((XmlElement)config.GetElementsByTagName("dataSource")[0]).GetAttribute("connectionString");

            Dictionary<string, IMappedStatement> statements = new Dictionary<string, IMappedStatement>();
            foreach (XmlElement sqlMap in config.GetElementsByTagName("sqlMap"))
            {
                XmlDocument map = Load(sqlMap.GetAttribute("resource"), sqlMap.GetAttribute("embedded"));
                foreach (string kind in StatementKinds)
                {
                    foreach (XmlElement element in map.GetElementsByTagName(kind))
                    {
                        // Only id, resultClass and the element's whole text are read, so
                        // resultMap, parameterMap, selectKey, dynamic tags and statement
                        // namespaces, which iBATIS.NET applies, have no effect here.
                        statements[element.GetAttribute("id")] = new MappedStatement(new Statement(ResolveType(element.GetAttribute("resultClass")), element.InnerText.Trim()));
                    }
                }
            }
            return new SqlMapper(new DataSource(provider, connectionString), statements);
        }

        private static XmlDocument Load(string resource, string embedded)
        {
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            if (!string.IsNullOrEmpty(resource))
            {
                document.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, resource));
                return document;
            }
            string[] parts = embedded.Split(',');
            Stream stream = Assembly.Load(parts[1].Trim()).GetManifestResourceStream(parts[0].Trim());
            if (stream == null)
                throw new ConfigurationException("Unable to find the embedded resource '" + embedded + "'.");
            using (stream)
                document.Load(stream);
            return document;
        }

        private static Type ResolveType(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            Type type;
            if (Aliases.TryGetValue(name, out type))
                return type;
            type = Type.GetType(name);
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                type = type ?? assembly.GetType(name);
            if (type == null)
                throw new ConfigurationException("Unable to resolve the result class '" + name + "'.");
            return type;
        }
    }

    public class ConfigurationException : Exception
    {
        public ConfigurationException(string message) : base(message) { }
    }
}
