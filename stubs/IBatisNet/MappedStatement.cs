// Stand-in for iBATIS.NET's mapped statements: #name# inline parameters, a prepared command, and results mapped to the result class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using IBatisNet.DataMapper.Configuration.Sql;
using IBatisNet.DataMapper.Configuration.Statements;
using IBatisNet.DataMapper.Scope;

namespace IBatisNet.DataMapper.MappedStatements
{
    public interface IMappedStatement
    {
        Statement Statement { get; }
        PreparedCommand PreparedCommand { get; }
    }

    public class MappedStatement : IMappedStatement
    {
        public MappedStatement(Statement statement)
        {
            Statement = statement;
            PreparedCommand = new PreparedCommand();
        }

        public Statement Statement { get; private set; }

        public PreparedCommand PreparedCommand { get; private set; }
    }

    public class PreparedCommand
    {
        /// <summary>Fills scope.IDbCommand with the prepared SQL and a parameter for each inline name.</summary>
        public void Create(RequestScope request, SqlMapSession session, Statement statement, object parameterObject)
        {
            IDbCommand command = request.IDbCommand;
            command.CommandText = request.PreparedStatement.PreparedSql;
            string prefix = session.DataSource.DbProvider.ParameterPrefix;
            foreach (string name in request.PreparedStatement.ParameterNames)
            {
                IDbDataParameter parameter = command.CreateParameter();
                parameter.ParameterName = prefix + name;
                parameter.Value = GetValue(parameterObject, name) ?? DBNull.Value;
                command.Parameters.Add(parameter);
            }
        }

        /// <summary>A simple value stands for every name; else an IDictionary entry or a public property.</summary>
        private static object GetValue(object parameterObject, string name)
        {
            if (parameterObject == null || ResultMapper.IsSimple(parameterObject.GetType()))
                return parameterObject;
            IDictionary map = parameterObject as IDictionary;
            if (map != null)
                return map[name];
            PropertyInfo property = parameterObject.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            return property == null ? null : property.GetValue(parameterObject, null);
        }
    }

    internal static class ResultMapper
    {
        public static bool IsSimple(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                || type == typeof(DateTime) || type == typeof(Guid) || type == typeof(object);
        }

        /// <summary>The current row as the result class: a simple type from the first column, a dictionary, or an object whose properties match column names.</summary>
        public static object Map(IDataRecord record, Type resultClass)
        {
            if (IsSimple(resultClass))
                return ConvertTo(record.GetValue(0), resultClass);
            object result = Activator.CreateInstance(resultClass);
            IDictionary map = result as IDictionary;
            for (int i = 0; i < record.FieldCount; i++)
            {
                object value = record.IsDBNull(i) ? null : record.GetValue(i);
                if (map != null)
                {
                    map[record.GetName(i)] = value;
                    continue;
                }
                PropertyInfo property = resultClass.GetProperty(record.GetName(i), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (property != null && property.CanWrite && value != null)
                    property.SetValue(result, ConvertTo(value, property.PropertyType), null);
            }
            return result;
        }

        private static object ConvertTo(object value, Type type)
        {
            if (value == null || value == DBNull.Value)
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsInstanceOfType(value))
                return value;
            if (type == typeof(Guid))
                return new Guid(value.ToString());
            if (type.IsEnum)
                return Enum.ToObject(type, value);
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}

namespace IBatisNet.DataMapper.Configuration.Statements
{
    public class Statement
    {
        public Statement(Type resultClass, string sqlText)
        {
            ResultClass = resultClass;
            Sql = new InlineSql(sqlText);
        }

        /// <summary>Null when the statement names no resultClass.</summary>
        public Type ResultClass { get; private set; }

        public InlineSql Sql { get; private set; }
    }
}

namespace IBatisNet.DataMapper.Configuration.Sql
{
    public class InlineSql
    {
        /// <summary>
        /// Only plain #name# markers are matched; forms iBATIS.NET also accepts, such as
        /// #name:DbType# or a dotted property path, stay in the SQL unchanged here.
        /// </summary>
        private static readonly Regex InlineParameter = new Regex(@"#(\w+)#");
        private readonly string _text;

        public InlineSql(string text)
        {
            _text = text;
        }

        /// <summary>Replaces each #name# with the provider's parameter marker, on a new command of the session.</summary>
        public RequestScope GetRequestScope(MappedStatements.IMappedStatement mappedStatement, object parameterObject, SqlMapSession session)
        {
            PreparedStatement prepared = new PreparedStatement();
            string prefix = session.DataSource.DbProvider.ParameterPrefix;
            prepared.PreparedSql = InlineParameter.Replace(_text, match =>
            {
                string name = match.Groups[1].Value;
                if (!prepared.ParameterNames.Contains(name))
                    prepared.ParameterNames.Add(name);
                return prefix + name;
            });
            RequestScope scope = new RequestScope();
            scope.PreparedStatement = prepared;
            scope.IDbCommand = session.CreateCommand(CommandType.Text);
            return scope;
        }
    }
}

namespace IBatisNet.DataMapper.Scope
{
    public class PreparedStatement
    {
        public PreparedStatement()
        {
            ParameterNames = new List<string>();
        }

        public string PreparedSql { get; set; }

        public List<string> ParameterNames { get; private set; }
    }

    public class RequestScope
    {
        public PreparedStatement PreparedStatement { get; set; }

        public IDbCommand IDbCommand { get; set; }
    }
}
