/*
 * Builds a SQL condition from " AND ..." clauses, either with @-named parameters or with values
 * written into the text as N'...' literals. Each Add method skips null or empty input. The
 * exception is DBNull.Value, which AddEqual and AddNotEqual turn into IS NULL or IS NOT NULL. In
 * parameter mode GetKey issues a name unique within the instance, and the value goes to _values in
 * the same order its parameter appears in the text. Callers take the text from ToWhereString or
 * ToAndString and the values from GetValues. FilterColumns is an unrelated static helper.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace MyLib
{
    /// <summary>
    /// SqlFilterUtil, 采用了非常流行的参数化查询，将用户输入信息当作参数，而不是SQL语句的一部分，这样更加安全。
    /// 也可增加sql增加操作，如in的添加AddIn(Key, string[]);时间查询；AddScope()；等等；
    /// </summary>
    public class SqlFilterUtil
    {
        private StringBuilder _builder = new StringBuilder();
        /// <summary>
        /// Chosen at construction, and every Add method branches on it.
        /// </summary>
        private Boolean _usePara = true;
        /// <summary>
        /// Parameter values, in the order their parameters appear in _builder.
        /// </summary>
        private List<object> _values = new List<object>();
        /// <summary>
        /// Every parameter name issued so far. GetKey checks it for uniqueness.
        /// </summary>
        private List<string> _para = new List<string>();

        public SqlFilterUtil()
        {
        }

        public SqlFilterUtil(Boolean useParameter)
        {
            _usePara = useParameter;
        }

        public void AddLike(string key, object value)
        {
            if (IsNullOrEmpty(value)) return;

            object obj = this.GetValue(value);

            if (this._usePara)
            {
                //"'%'+@{1}+'%'", 将后台的Sql逻辑带到前台实现
                _builder.AppendFormat(" AND {0} like N'%'+@{1}+'%'", key, GetKey(key));
                // The wildcards are joined in SQL, so the bound value stays bare. AddLike("Name",
                // "ab") appends " AND Name like N'%'+@Name0+'%'" and adds "ab".
                _values.Add(value);
            }
            else
            {
                _builder.AppendFormat(" AND {0} like N'%{1}%'", key, obj);
            }
        }

        /// <summary>
        /// AddEqual("Age", …) three times gets Age0, Age1 and Age2. Age0 is taken, so Age1 is
        /// tried; if that is taken too, the loop goes on to Age2. A key already ending in a digit
        /// keeps it, so "Col2" is issued first and "Col3" second. After "Name9" comes "Name10", and
        /// then "Name11".
        /// </summary>
        private string GetKey(string key)
        {
            //如果结尾不是数字，组件加数字
            if (!ConvertUtil.IsInt(StringUtil.Right(key, 1)))
            {
                key += "0";
            }
            //遍历执行完,key不会 +1;;如果存在追加次数继续查找
            while (_para.Contains(key))
            {
                key = key.Substring(0, key.Length - 1) + (ConvertUtil.ToInt32(StringUtil.Right(key, 1)) + 1).ToString();
                //If ID1 is free, return
                if (!_para.Contains(key))
                {
                    break;
                }
            }
            _para.Add(key);
            return key;
        }



        public void AddEqual(string key, object value)
        {
            // This check comes before IsNullOrEmpty because DBNull.Value.ToString() is empty and
            // would otherwise be skipped. The clause is written the same way in both modes and
            // adds no parameter.
            if (value == DBNull.Value)
            {
                _builder.AppendFormat(" AND {0} is NULL", key);
                return;
            }

            if (IsNullOrEmpty(value)) return;

            object obj = GetValue(value);

            if (_usePara)
            {
                _builder.AppendFormat(" AND {0} = @{1} ", key, GetKey(key));
                _values.Add(value);
            }
            else
            {
                _builder.AppendFormat(" AND {0} = N'{1}'", key, obj);
            }
        }

        public void AddNotEqual(string key, object value)
        {
            if (value == DBNull.Value)
            {
                _builder.AppendFormat(" AND {0} IS NOT NULL", key);
                return;
            }

            if (IsNullOrEmpty(value)) return;


            object obj = GetValue(value);

            if (_usePara)
            {
                _builder.AppendFormat(" AND {0} <> @{1} ", key, GetKey(key));
                _values.Add(value);
            }
            else
            {
                _builder.AppendFormat(" AND {0} <> N'{1}'", key, obj);
            }
        }

        public void AddIn(string key, object[] collections)
        {
            // An empty array adds an always-false clause, so no row matches. This differs from the
            // other Add methods, which add nothing for empty input. A null array throws.
            if (collections.Length == 0)
            {
                _builder.AppendFormat(" AND 1<>1 ");
                return;
            }

            String str = "";

            // Items are not filtered for null or empty. Three items under key "ID" give
            // @ID0,@ID1,@ID2 in parameter mode, and "1","2" give N'1',N'2' in literal mode.
            foreach (object obj in collections)
            {
                if (this._usePara)
                {
                    str = str + ",@" + GetKey(key);
                    _values.Add(obj);
                }
                else
                {
                    //AND ID IN ('1','2','3','4','5','6','7')
                    str += ",N'" + this.GetValue(obj) + "'";
                }
            }
            // Each item added a leading comma, and only the first one is removed here.
            str = str.TrimStart(',');
            _builder.AppendFormat(" AND {0} in ({1})", key, str);
        }

        public void AddScope(string key, object startValue, object endValue)
        {
            // Either bound alone is enough. Only both empty adds nothing.
            if (IsNullOrEmpty(startValue) && IsNullOrEmpty(endValue)) return;
            object start = this.GetValue(startValue);
            object end = this.GetValue(endValue);

            DateTime min = DateTime.MinValue;
            DateTime max = DateTime.MinValue;
            Boolean isDateField = false;
            if (ConvertUtil.IsDateTime(ConvertUtil.ToString(start)))
            {
                min = ConvertUtil.ToDateTime(start);
                // A start date is moved to 00:00:00 of its day and an end date to 23:59:59 of its
                // day, so a range of two dates covers both whole days. A start at 15:30 becomes
                // midnight of the same day.
                start = new DateTime(min.Year, min.Month, min.Day, 0, 0, 0);
                min = ConvertUtil.ToDateTime(start);
                isDateField = true;
            }
            if (ConvertUtil.IsDateTime(ConvertUtil.ToString(end)))
            {
                max = ConvertUtil.ToDateTime(end);
                end = new DateTime(max.Year, max.Month, max.Day, 23, 59, 59);
                max = ConvertUtil.ToDateTime(end);
                isDateField = true;
            }

            // Only an end gives "<=", only a start gives ">=", and both give an inclusive BETWEEN.
            // In parameter mode the adjusted values, not the raw input, are bound.
            if (IsNullOrEmpty(startValue))
            {
                if (_usePara)
                {
                    _builder.AppendFormat(" AND {0} <= @{1}", key, GetKey(key));
                    _values.Add(end);
                }
                else
                {
                    if (isDateField)
                    {
                        _builder.AppendFormat(" AND {0} <= N'{1}' ", key, ConvertUtil.ToDateString(max));
                    }
                    else
                    {
                        _builder.AppendFormat(" AND {0} <= N'{1}' ", key, end);
                    }
                }
            }
            else if (IsNullOrEmpty(endValue))
            {
                if (this._usePara)
                {
                    _builder.AppendFormat(" AND {0} >= @{1}", key, GetKey(key));
                    _values.Add(start);
                }
                else
                {
                    if (isDateField)
                    {
                        _builder.AppendFormat(" AND {0} >= N'{1}' ", key, ConvertUtil.ToDateString(min));
                    }
                    else
                    {
                        _builder.AppendFormat(" AND {0} >= N'{1}' ", key, start);
                    }
                }
            }
            else
            {
                if (this._usePara)
                {
                    // The two GetKey calls run left to right, giving for example @Date0 and
                    // @Date1, matching start and then end added next.
                    _builder.AppendFormat(" AND {0} BETWEEN @{1} AND @{2} ", key, GetKey(key), GetKey(key));
                    _values.Add(start);
                    _values.Add(end);
                }
                else
                {
                    if (isDateField)
                    {
                        _builder.AppendFormat(" AND {0} BETWEEN N'{1}' AND N'{2}'", key, ConvertUtil.ToDateString(min), ConvertUtil.ToDateString(max));
                    }
                    else
                    {
                        _builder.AppendFormat(" AND {0} BETWEEN N'{1}' AND N'{2}'", key, start, end);
                    }
                }
            }
        }

        /// <summary>
        /// Exposes the live builder. Text appended through it joins the filter but adds no
        /// parameter values.
        /// </summary>
        public StringBuilder InnerStringBuilder
        {
            get
            {
                return this._builder;
            }
        }

        public override string ToString()
        {
            return this._builder.ToString();
        }

        public string ToAndString()
        {
            // Returns the clauses as they are, each starting with " AND", for appending to an
            // existing WHERE. An empty filter gives "".
            return this._builder.ToString();
        }

        public string ToWhereString()
        {
            return ToFilterString();
        }

        private string ToFilterString()
        {
            String str = this._builder.ToString();

            // The Add methods never begin the text with WHERE, so the prefix is skipped only when
            // text written through InnerStringBuilder starts with it and has no leading space. An
            // empty filter gives " WHERE 1=1 ".
            if (!str.ToUpper().StartsWith("WHERE"))
            {
                str = " WHERE 1=1 " + str;
            }

            return str;
        }

        /// <summary>
        /// A new array each call. Later Add calls do not change an array already returned.
        /// </summary>
        public object[] GetValues()
        {
            return this._values.ToArray();
        }
        private Boolean IsNullOrEmpty(object value)
        {
            if (value == null)
            {
                return true;
            }
            // Any value whose ToString() is empty counts, including "" and DBNull.Value. A string
            // of spaces does not.
            if (string.IsNullOrEmpty(value.ToString()))
            {
                return true;
            }
            return false;
        }

        private object GetValue(object value)
        {
            if (value == null) return null;
            object obj = value;
            // In literal mode, strings have quotes doubled, so O'Brien becomes O''Brien. DateTimes
            // become "yyyy/MM/dd HH:mm:ss", DBNull becomes the text NULL, and others use
            // ToString(). Booleans become "1" or "0" in both modes, but in parameter mode only
            // AddScope binds the converted value; the other methods bind the original.
            switch (value.GetType().Name)
            {
                case "String":
                    if (!this._usePara)
                    {
                        obj = ((String)value).Replace("'", "''");
                    }
                    break;
                case "DateTime":
                    if (!this._usePara)
                    {
                        obj = ((DateTime)value).ToString("yyyy/MM/dd HH:mm:ss");
                    }
                    break;
                case "DBNull":
                    if (!this._usePara)
                    {
                        obj = "NULL";
                    }
                    break;
                case "Boolean":
                    obj = (((Boolean)value) ? "1" : "0");
                    break;
                default:
                    if (!this._usePara)
                    {
                        obj = value.ToString();
                    }
                    break;
            }
            return obj;
        }

        /// <summary>
        /// 从DataTable中剪切不在displayFields中的字段
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="displayFields"></param>
        public static void FilterColumns(DataTable dt, ArrayList displayFields)
        {
            // Walks backwards so that removing a column does not shift the ones still to be
            // checked. A column stays only if its name equals, case-sensitively, some entry's
            // ToString(). Columns Id, Name and Age with fields ["Name"] leave only Name, and an
            // empty list removes every column.
            for (int index = dt.Columns.Count - 1; index >= 0; index--)
            {
                int j;
                for (j = 0; j < displayFields.Count; j++)
                {
                    if (dt.Columns[index].ColumnName == displayFields[j].ToString())
                    { break; }
                }

                // j reaches Count only when the inner loop found no match.
                if (!(j < displayFields.Count))
                    dt.Columns.Remove(dt.Columns[index]);

            }
        }
    }
}
