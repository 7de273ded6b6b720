/*
 * Lets a save read an entity field by field: its mapped fields, each field's value and its DbType.
 */
using System.Collections.Generic;
using System.Data;

namespace MyLib.Data
{
    /// <summary>
    /// 可映射保存的实体
    /// </summary>
    public interface IMappingEntity
    {
        List<MappingField> GetAllFields();

        object GetObjectValue(string fieldName);

        DbType GetDbType(string fieldName);
    }
}
