using System.Data;
using System.Collections.Generic;
namespace MyLib.Data
{
    //实现把DataRow进行映射
    public class DataRowEntity : IMappingEntity
    {
        /// <summary>
        /// Wraps one DataRow as an IMappingEntity. Field names are its table's column names.
        /// </summary>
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
        /// The source and destination names are both the column name.
        /// </summary>
        public List<MappingField> GetAllFields()
        {
            List<MappingField> fields = new List<MappingField>();

            DataRow dataDataRow = this.InnerDataRow;
            foreach (DataColumn dc in dataDataRow.Table.Columns)
            {
                fields.Add(new MappingField(dc.ColumnName));
            }
            return fields;
        }

        public object GetObjectValue(string fieldName)
        {
            DataRow dataDataRow = this.InnerDataRow;

            object result = dataDataRow[fieldName];
            // The raw cell value is converted according to the column's .NET type before it is
            // returned.
            result = ConvertUtil.ToDbValue(dataDataRow.Table.Columns[fieldName].DataType, result);

            return result;
        }

        public DbType GetDbType(string fieldName)
        {
            DataRow dataDataRow = this.InnerDataRow;
            DataColumn dc = dataDataRow.Table.Columns[fieldName];
            return ConvertUtil.ToDbType(dc.DataType);
        }

        #endregion
    }
}
