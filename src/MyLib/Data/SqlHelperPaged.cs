/*
 * Returns one page of a command's rows as a DataTable. A registered IPagedService does the paging
 * when the container resolves one; otherwise rows are read through ExecuteReader, skipped up to
 * the offset and copied until the limit is reached.
 */
using System;
using System.Data;
using System.Data.Common;
using MyLib.Data;

namespace MyLib.Data {
  public abstract partial class SqlHelper:IDisposable {
    #region 分页查询函数
    /// <summary>
    /// 得到表
    /// </summary>
    public DataTable ExecutePagedDataTable(DbCommand cmd, int skipResults, int maxResults) {
      IPagedService ps = ServiceContainer.Instance().Resolve<IPagedService>();
      if (ps!=null) {
        return ps.ExecutePagedDataTable(cmd, skipResults, maxResults);
      }
      else {
        DbDataReader reader = ExecuteReader(cmd);
        DataTable t = new DataTable();
        try {
          DataTable schemaTable = reader.GetSchemaTable();
          foreach (DataRow row in schemaTable.Rows) {
            DataColumn column = new DataColumn();
            // A column whose schema row has no usable DataType is typed as string.
            column.DataType = row["DataType"] as Type ?? typeof(string);
            column.ColumnName = row[0].ToString();
            t.Columns.Add(column);
          }
          // Skipping stops early when the result has fewer rows; with skip 20 and max 10 the table
          // holds rows 21 to 30.
          for (int i = 0; i < skipResults; i++) {
            if (!reader.Read())
              break;
          }
          // A maxResults of -1 copies every remaining row.
          for (int i = 0; ((maxResults == -1) || (i < maxResults)) && reader.Read(); i++) {
            DataRow dr = t.NewRow();
            for (int j = 0; j < schemaTable.Rows.Count; j++) {
              dr[j] = reader[j];
            }
            t.Rows.Add(dr);
          }
        }
        catch{
          throw;
        }
        finally {
          if (!reader.IsClosed) {
            // ExecuteReader opened the reader with CommandBehavior.CloseConnection, so closing it
            // also closes the connection.
            reader.Close();
            reader.Dispose();
          }
        }
        return t;
      }
    }
    #endregion
  }
}
