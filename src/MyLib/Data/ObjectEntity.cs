/*
 * Adapts any object to IMappingEntity through reflection over the public properties of T. Because
 * it uses the type argument T, properties that exist only on the object's runtime subtype are not
 * seen.
 */
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace MyLib.Data
{
    public class ObjectEntity<T>:IMappingEntity
    {
        private T _innerObject;

        #region 构造函数
        public ObjectEntity(T innerObject)
        {
            _innerObject = innerObject;
        }

        #endregion
        #region 属性

        public T InnerObject
        {
            get
            {
                return _innerObject;
            }
            set
            {
                _innerObject = value;
            }
        }
        #endregion

        #region IMappingEntity 成员

        /// <summary>
        /// Builds one MappingField per public property of T, with the property name on both sides,
        /// in the order reflection returns them.
        /// </summary>
        public List<MappingField> GetAllFields()
        {
            List<MappingField> fields = new List<MappingField>();

            PropertyInfo[] properties = typeof(T).GetProperties();
            foreach (PropertyInfo pi in properties)
            {
                fields.Add(new MappingField(pi.Name));
            }
            return fields;
        }

        /// <summary>
        /// Finds the property through ReflectUtil, reads it from the wrapped object and converts
        /// the value according to the declared property type.
        /// </summary>
        public object GetObjectValue(string fieldName)
        {
            PropertyInfo pi = ReflectUtil.GetPublicPropertyInfo(typeof(T),fieldName);


            object value = pi.GetValue(_innerObject, null);
            value = ConvertUtil.ToDbValue(pi.PropertyType, value);

            return value;
        }

        /// <summary>
        /// Derives the database type from the declared property type, not from the current value.
        /// </summary>
        public DbType GetDbType(string fieldName)
        {
            PropertyInfo pi = ReflectUtil.GetPublicPropertyInfo(typeof(T), fieldName);


            return ConvertUtil.ToDbType(pi.PropertyType);

            

        }

        #endregion
    }
}
