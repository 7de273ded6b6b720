/*
 * Presents a DataTable as an IMappingList so SaveList can walk it by index. Count is the row
 * count, and each entity is a DataRowEntity over one row.
 */
using System.Data;

namespace MyLib.Data
{
    public class DataTableList : IMappingList
    {
        private DataTable _innerDataTable;
        public System.Data.DataTable InnerDataTable
        {
            get
            {
                return _innerDataTable;
            }
            set
            {
                _innerDataTable = value;
            }
        }
        public DataTableList(DataTable innerDataTable)
        {
            this._innerDataTable = innerDataTable;
        }


        #region IMappingList Members
        public int Count
        {
            get
            {
                return this._innerDataTable.Rows.Count;
            }
        }

        /// <summary>
        /// Creates a new wrapper on every call. i must be within 0..Count-1, or the Rows indexer
        /// throws.
        /// </summary>
        public IMappingEntity GetEntity(int i)
        {
            DataRowEntity dre = new DataRowEntity(this._innerDataTable.Rows[i]);
            return dre;
        }


        #endregion
    }
}
