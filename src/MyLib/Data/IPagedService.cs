/*
 * Runs a database command with skip and maximum row counts and returns a DataTable.
 */
using System.Data;
using System.Data.Common;

namespace MyLib.Data
{
    /// <summary>
    /// 分页服务，在castle配置段中注册后由它完成分页查询
    /// </summary>
    public interface IPagedService
    {
        DataTable ExecutePagedDataTable(DbCommand cmd, int skipResults, int maxResults);
    }
}
