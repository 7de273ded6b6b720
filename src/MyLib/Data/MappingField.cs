/*
 * Describes one column mapping between a source entity and a destination table: source and
 * destination names, an optional fixed value with its DbType, and an InsertOnly flag. The save
 * methods in DataAccess use Value when it is not null and otherwise read the source entity. The
 * static helpers search a field list with StringUtil.AreEquals and take the first match.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace MyLib.Data
{
    public class MappingField
    {
        private string _sourceField;//源实体的字段
        private string _destinationField;//目标实体的字段
        private bool _insertOnly;//表示该字段只第一次插入，以后不再修改
        private object _value = null; //如果值为空或为null，则表示这个值定义没有用 
        private DbType _dbType = DbType.String;

        public MappingField()
        {
        }
        /// <summary>
        /// Uses the same name on both sides; the entity adapters build their GetAllFields lists
        /// this way.
        /// </summary>
        public MappingField(string field)
        {
            _sourceField = field;
            _destinationField = field;
        }
        /// <summary>
        /// The argument order is destination first, then source, which is the reverse of the field
        /// order.
        /// </summary>
        public MappingField(string destinationField, string sourceField)
        {
            _sourceField = sourceField;
            _destinationField = destinationField;
        }

        /// <summary>
        /// Creates a fixed-value field with no SourceField. DataAccess binds Value with this DbType
        /// whenever Value is not null.
        /// </summary>
        public MappingField(string destinationField, DbType dbType, object value)
        {
            _destinationField = destinationField;
            _dbType = dbType;
            _value = value;
        }

        public MappingField(string destinationField, DbType dbType, object value, bool insertOnly)
        {
            _destinationField = destinationField;
            _dbType = dbType;
            _value = value;

            _insertOnly = insertOnly;

        }

        public MappingField(string destinationField, string sourceField, bool insertOnly)
        {
            _sourceField = sourceField;
            _destinationField = destinationField;

            _insertOnly = insertOnly;

        }


        public string SourceField
        {
            get
            {
                return _sourceField;
            }
            set
            {
                _sourceField = value;
            }
        }

        public string DestinationField
        {
            get
            {
                return this._destinationField;
            }
            set
            {
                _destinationField = value;
            }
        }

        public bool InsertOnly
        {
            get
            {
                return this._insertOnly;
            }
            set
            {
                this._insertOnly = value;

            }
        }
        public object Value
        {
            get
            {
                return this._value;

            }
            set
            {
                this._value = value;
            }
        }

        public DbType DbType
        {
            get
            {
                return this._dbType;

            }
            set
            {
                this._dbType = value;
            }
        }

        /// <summary>
        /// Maps a source name to its destination name. No match gives an empty string, not null.
        /// </summary>
        public static string GetDestinationField(string sourceField, List<MappingField> fields)
        {
            MappingField field = fields.Find(p => StringUtil.AreEquals(p.SourceField,sourceField));
            if (field!=null)
            {
                return field.DestinationField;
            }
            else
                return "";
           
        }
        /// <summary>
        /// The reverse of GetDestinationField. It returns an empty string when no field has that
        /// destination name.
        /// </summary>
        public static string GetSourceField(string destinationField, List<MappingField> fields)
        {
            MappingField field = fields.Find(p => StringUtil.AreEquals(p.DestinationField, destinationField));
            if (field != null)
            {
                return field.SourceField;
            }
            else
                return "";

        }

        /// <summary>
        /// Never returns null. With no match it returns a new MappingField whose Value is null, so
        /// SaveEntity falls back to reading the id from the source entity.
        /// </summary>
        public static MappingField GetField(List<MappingField> fields, string fieldName)
        {
            MappingField field = fields.Find(p => StringUtil.AreEquals(p.DestinationField,fieldName));
            if (field != null)
            {
                return field;
            }
            else
                return new MappingField();

        }
    }
}
