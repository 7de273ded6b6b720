// Stand-in for iBATIS.NET's data source and provider: a provider from providers.config makes the connections and adapters.
using System;
using System.Data;
using System.Xml;

namespace IBatisNet.Common
{
    public class DbProvider
    {
        private readonly Type _connectionType;
        private readonly Type _dataAdapterType;

        /// <summary>Reads a provider element: assemblyName, connectionClass, dataAdapterClass and parameterPrefix.</summary>
        public DbProvider(XmlElement provider)
        {
            string assemblyName = provider.GetAttribute("assemblyName");
            _connectionType = Type.GetType(provider.GetAttribute("connectionClass") + ", " + assemblyName, true);
            _dataAdapterType = Type.GetType(provider.GetAttribute("dataAdapterClass") + ", " + assemblyName, true);
            // Only parameterPrefix is read; iBATIS.NET also honours attributes such as
            // usePositionalParameters and useParameterPrefixInSql, which this stub ignores.
            ParameterPrefix = provider.GetAttribute("parameterPrefix");
        }

        public string ParameterPrefix { get; private set; }

        public IDbConnection CreateConnection()
        {
            return (IDbConnection)Activator.CreateInstance(_connectionType);
        }

        public IDbDataAdapter CreateDataAdapter()
        {
            return (IDbDataAdapter)Activator.CreateInstance(_dataAdapterType);
        }
    }

    public class DataSource
    {
        public DataSource(DbProvider dbProvider, string connectionString)
        {
            DbProvider = dbProvider;
            ConnectionString = connectionString;
        }

        public DbProvider DbProvider { get; private set; }

        public string ConnectionString { get; private set; }
    }
}
