/*
 * Adapts a DataRow to IMappingEntity so the save methods in DataAccess can read it. The fields are
 * the columns of the row's table, and each value and database type comes from the cell and the
 * column's DataType through ConvertUtil.
 */
using System.Data;
using System.Collections.Generic;
namespace MyLib.Data
{
    //实现把DataRow进行映射
    public class DataRowEntity : IMappingEntity
    {
        private DataRow _innerDataRow;
        public DataRowEntity(DataRow innerDataRow)
        {
            this._innerDataRow = innerDataRow;
        }
        public DataRow InnerDataRow
        {
            get
            {
                return this._innerDataRow;
            }
            set
            {
                this._innerDataRow = value;
            }
        }


        #region IMappingEntity 成员

        /// <summary>
        /// Builds one MappingField per column of the owning table, in column order, using the
        /// column name as both the source and the destination name.
        /// </summary>
        public List<MappingField> GetAllFields()
        {
            List<MappingField> fields = new List<MappingField>();

            foreach (DataColumn dc in this.InnerDataRow.Table.Columns)
            {
                fields.Add(new MappingField(dc.ColumnName));
            }
            return fields;
        }

        /// <summary>
        /// Reads the cell by column name and converts it with the column's DataType. An unknown
        /// name makes the DataRow indexer throw.
        /// </summary>
        public object GetObjectValue(string fieldName)
        {
            object result = this.InnerDataRow[fieldName];
            result = ConvertUtil.ToDbValue(this.InnerDataRow.Table.Columns[fieldName].DataType, result);

            return result;
        }

        public DbType GetDbType(string fieldName)
        {
            DataColumn dc = this.InnerDataRow.Table.Columns[fieldName];
            return ConvertUtil.ToDbType(dc.DataType);
        }

        #endregion
    }
}
