/*
 * Treats an explicit list of MappingField entries as an entity, so values and types come from the
 * fields themselves rather than from a row or an object. Lookups match DestinationField through
 * StringUtil.AreEquals and take the first match.
 */
using System;
using System.Collections.Generic;
using System.Data;
namespace MyLib.Data
{
    public class MappingEntity : IMappingEntity
    {
        private List<MappingField> _innerFields;
        public MappingEntity()
        {

            _innerFields = new List<MappingField>();
        }
        /// <summary>
        /// Keeps the list passed in, not a copy, so later changes to that list show up here.
        /// </summary>
        public MappingEntity(List<MappingField> innerFields)
        {
            _innerFields = innerFields;
        }
        public void Add(MappingField field)
        {
            _innerFields.Add(field);
        }
        public List<MappingField> InnerFields
        {
            get
            {
                return _innerFields;
            }
            set
            {
                _innerFields = value;
            }
        }


        #region IMappingEntity Members

        public List<MappingField> GetAllFields()
        {
            return _innerFields;
        }

        public object GetObjectValue(string fieldName)
        {
            // A missing field gives null, the same result as a field whose Value was never set.
            MappingField field = _innerFields.Find(p => StringUtil.AreEquals(p.DestinationField, fieldName));
            if (field != null)
            {
                return field.Value;//默认为null
            }
            else
                return null;
        }

        /// <summary>
        /// A missing field falls back to DbType.String, which is also MappingField's default type.
        /// </summary>
        public DbType GetDbType(string fieldName)
        {
            MappingField field = _innerFields.Find(p => StringUtil.AreEquals(p.DestinationField, fieldName));
            if (field != null)
            {
                return field.DbType;
            }
            else
                return DbType.String;

        }

        #endregion
    }
}
