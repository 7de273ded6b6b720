/*
 * Builds iBATIS.NET data mappers from configuration. GetConfig reads the "ibatis" section as XML
 * text and follows each entry's uri to a sql map file on disk or to an embedded resource. It
 * gathers the inner XML of each file's sqlMaps node and wraps it in a generated sqlMapConfig whose
 * provider and connection string are ${} placeholders. GetSqlMapper fills those placeholders
 * through DomSqlMapBuilder properties and configures a new mapper on each call. The static
 * constructor routes iBATIS logging to log4net before any member is first used.
 */
using System;
using System.Xml;
using System.IO;
using System.Configuration;
using System.Text;
using System.Web;
using IBatisNet.DataMapper;
using IBatisNet.Common.Logging;
using System.Collections.Specialized;
using IBatisNet.DataMapper.SessionStore;
using IBatisNet.DataMapper.Configuration;
using IBatisNet.Common.Logging.Impl;
namespace MyLib.Data
{
    internal class SqlMapConfig
    {

        static SqlMapConfig()
        {
            LogUtil.Debug("IBatisNet", "Add ibatis log manager.");
            LogManager.Adapter = new Log4NetLoggerFA(new NameValueCollection() { { "configType", "EXTERNAL" } });
        }


        /// <summary>
        /// 读取配置,
        /// </summary>
        /// <returns></returns>
        public static string GetConfig()
        {
            StringBuilder sb = new StringBuilder();
            string result = "";
            // The cast requires the section handler to return the raw XML text as a string. With
            // no such section the result is null, and the output then has no sqlMaps element.
            string configXml = (string)ConfigurationManager.GetSection("ibatis");
            if (configXml != null)
            {
                XmlDocument doc = new XmlDocument();
                // XmlResolver is cleared on each document here so that no external DTDs or
                // entities are fetched while loading.
                doc.XmlResolver = null;
                doc.LoadXml(configXml);
                if (doc.ChildNodes.Count <= 0)
                {
                    throw new AppException("ELIBA010", "It have not ibatis section in configuration.");
                }
                // Each child of the first top-level node is one entry and needs a uri attribute;
                // reading InnerText of a missing attribute throws.
                XmlNodeList filelist = doc.ChildNodes[0].ChildNodes;
                foreach (XmlNode file in filelist)
                {
                    XmlAttribute uri = file.Attributes["uri"];
                    string uriStr = uri.InnerText;
                    if (uriStr.StartsWith("file://"))
                    {
                        XmlDocument sqlMap = new XmlDocument();
                        sqlMap.XmlResolver = null;
                        string webfilename = "";
                        if (System.Web.HttpContext.Current != null)
                        {
                            webfilename = uriStr.Remove(0, 6);
                            webfilename = System.Web.HttpContext.Current.Server.MapPath("~") + webfilename;
                        }
                        else
                        {
                            // Outside a web request all seven characters are removed, leaving
                            // "Maps/a.xml" to resolve against the process's current directory.
                            webfilename = uriStr.Remove(0, 7);
                        }
                        if (!string.IsNullOrEmpty(webfilename))
                        {
                            // A missing file is skipped silently, and so is a file with no sqlMaps
                            // node. Only the first sqlMaps node anywhere in the file counts.
                            if (File.Exists(webfilename))
                            {
                                sqlMap.Load(webfilename);
                                XmlNode sqlMaps = sqlMap.SelectSingleNode("//sqlMaps");
                                if (sqlMaps != null)
                                {
                                    sb.Append(sqlMaps.InnerXml);
                                }
                            }
                        }

                    }
                    if (uriStr.StartsWith("assembly://"))
                    {
                        XmlDocument sqlMap = new XmlDocument();
                        sqlMap.XmlResolver = null;
                        string assemblyfile = uriStr.Remove(0, 11);
                        string[] assemblyinfo = assemblyfile.Split('/');
                        Stream configstream = ResourceUtil.GetResourceStream(assemblyinfo[0], assemblyinfo[1]);
                        if (configstream != null)
                        {
                            sqlMap.Load(configstream);
                            configstream.Close();
                            XmlNode sqlMaps = sqlMap.SelectSingleNode("//sqlMaps");
                            if (sqlMaps != null)
                            {
                                sb.Append(sqlMaps.InnerXml);
                            }
                        }
                    }

                }
            }
            // Keeps the collected sqlMap elements aside while a second builder writes the wrapper
            // document.
            result = sb.ToString();
            sb = new StringBuilder();
            sb.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\"?><sqlMapConfig xmlns=\"http://ibatis.apache.org/dataMapper\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">");
            sb.AppendLine("<settings>");
            // With statement namespaces off, statements are called by their bare ids, so ids must
            // be unique across all gathered maps.
            sb.AppendLine("<setting useStatementNamespaces=\"false\" />");
            sb.AppendLine("<setting cacheModelsEnabled=\"true\" />");
            sb.AppendLine("<setting validateSqlMap=\"true\" />");
            sb.AppendLine("</settings>");
            // Providers are read from this embedded resource of the MyLib assembly rather than
            // from a providers.config file.
            sb.AppendLine("<providers embedded=\"MyLib.providers.config,MyLib\" />");
            sb.AppendLine("<database>");
            // Placeholders that the builder replaces from the properties set in GetSqlMapper.
            sb.AppendLine("<provider name=\"${providerName}\"/>");
            sb.AppendLine("<dataSource name=\"db\" connectionString=\"${connectionString}\" />");
            sb.AppendLine("</database>");
            // When no sql maps are found, the sqlMaps element is left out entirely.
            if (!string.IsNullOrEmpty(result))
            {
                sb.AppendLine("<sqlMaps>" + result + "</sqlMaps>");
            }
            sb.AppendLine("</sqlMapConfig>");
            return sb.ToString();
        }


        /// <summary>
        /// Resolves a named connection string and turns an empty or SqlClient provider name into
        /// the iBATIS provider name sqlServer2.0.
        /// </summary>
        public static ISqlMapper GetSqlMapper(string dbName)
        {
            ConnectionStringSettings connectionInfo = ConfigurationManager.ConnectionStrings[dbName];
            if (connectionInfo == null)
            {
                throw new AppException("ELIBA011", "DB name {0} can not found in config!", dbName);
            }
            string providerName = connectionInfo.ProviderName;
            if (string.IsNullOrEmpty(providerName) || providerName== "System.Data.SqlClient") //如果是sqlserver数据库，ProviderName是空
            {
                providerName = "sqlServer2.0";
            }
            string connectionString = connectionInfo.ConnectionString;
            return GetSqlMapper(connectionString, providerName);
        }
        /// <summary>
        /// Builds a new mapper on each call, rereading the configuration and every sql map.
        /// DataAccess caches the result per connection string.
        /// </summary>
        public static ISqlMapper GetSqlMapper(string connectionString, string providerName)
        {
            NameValueCollection properties = new NameValueCollection();
            properties.Add("providerName", providerName);
            properties.Add("connectionString", connectionString);
            DomSqlMapBuilder builder = new DomSqlMapBuilder();
            builder.Properties = properties;
            XmlDocument config = new XmlDocument();
            config.XmlResolver = null;
            // Loads the generated text into a document and hands it to the builder, which
            // substitutes the properties while configuring.
            config.LoadXml(GetConfig());
            ISqlMapper sqlMapper = builder.Configure(config);
            return sqlMapper;
        }
    }
}
