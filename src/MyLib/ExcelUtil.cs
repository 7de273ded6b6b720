/*
 * Exports bound data as an HTML table sent as an Excel download, and reads Excel workbooks through
 * OLE DB. Export renders a GridView to gb2312 HTML and ends the current HTTP response with it as
 * an .xls attachment. An uploaded file is saved under the application's File folder, read and
 * deleted. A file path goes to ExecuteDataSet, which picks the Jet or ACE provider by extension
 * and by default selects every sheet the workbook lists. The DataTable overloads keep only the
 * first table and can rename its columns by position.
 */
using System;
using System.Text;
using System.IO;
using System.Data;
using System.Data.OleDb;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace MyLib
{
    public class ExcelUtil
    {
        private const string connStr = @"Provider={0};Data Source='{1}';Extended Properties='Excel {2};HDR=YES;IMEX=1'";
        public ExcelUtil()
        {
        }

        /// <summary>
        /// Output To Excel
        /// </summary>
        /// <param name="dataList"></param>
        public static void Export(object dataList)
        {
            Export(dataList, null, null, "");
        }

        /// <summary>
        /// With fields and headTexts of equal, non-zero length, column k shows property fields[k]
        /// under headTexts[k]. Otherwise, including null fields, the grid makes one column per data
        /// field.
        /// </summary>
        public static void Export(object dataList, string[] fields, string[] headTexts, string title)
        {
            string charset = "gb2312";
            GridView gridView = new GridView();
            if (fields != null && fields.Length > 0 && fields.Length == headTexts.Length)
            {
                int i = fields.Length;
                gridView.AutoGenerateColumns = false;
                //循环遍历列名放进表头
                for (int k = 0; k < i; k++)
                {
                    BoundField bf = new BoundField();
                    bf.DataField = fields[k];
                    bf.HeaderText = headTexts[k];
                    gridView.Columns.Add(bf);
                }
            }
            else
            {
                gridView.AutoGenerateColumns = true;
            }
            gridView.Font.Name = "Verdana";
            gridView.BorderStyle = BorderStyle.Solid;
            gridView.HeaderStyle.BackColor = System.Drawing.Color.LightCyan;
            gridView.HeaderStyle.ForeColor = System.Drawing.Color.Black;
            gridView.HeaderStyle.HorizontalAlign = HorizontalAlign.Center;
            gridView.HeaderStyle.Wrap = false;
            gridView.HeaderStyle.Font.Bold = true;
            gridView.HeaderStyle.Font.Size = 10;
            gridView.RowStyle.Font.Size = 10;

            gridView.DataSource = dataList;
            gridView.DataBind();

            StringBuilder sb = new StringBuilder();
            StringWriter sw = new StringWriter();
            HtmlTextWriter htw = new HtmlTextWriter(sw);
            gridView.RenderControl(htw);
            // The HTML goes through gb2312 and back, so characters that gb2312 cannot encode come
            // out as replacement characters before they are written.
            byte[] byteArray = System.Text.Encoding.GetEncoding(charset).GetBytes(sw.ToString());

            sb.Append(System.Text.Encoding.GetEncoding(charset).GetString(byteArray));


            // The name is the title followed by the current time as yyyy-MM-dd_HH_mm and ".xls".
            // An empty title gives a name that starts with the timestamp.
            string fileName = string.Format("{1}{0:yyyy-MM-dd_HH_mm}.xls", DateTime.Now, title);

            // Non-ASCII title characters become %XX escapes and spaces become '+'.
            fileName = HttpUtility.UrlEncode(fileName);
            HttpContext.Current.Response.Clear();
            HttpContext.Current.Response.Buffer = true;
            HttpContext.Current.Response.Charset = charset;
            HttpContext.Current.Response.AppendHeader("Content-Disposition", "attachment;filename=" + fileName);
            HttpContext.Current.Response.ContentEncoding = System.Text.Encoding.GetEncoding(charset);
            HttpContext.Current.Response.HeaderEncoding = System.Text.Encoding.GetEncoding(charset);

            HttpContext.Current.Response.ContentType = @"application/ms-excel";
                       

            // The meta tag declares gb2312 to Excel, matching the bytes the response encodes.
            HttpContext.Current.Response.Write("<meta http-equiv=Content-Type content=\"text/html; charset=" + charset + "\" >");
            HttpContext.Current.Response.Write(sb.ToString());
            // Response.End stops the request by throwing ThreadAbortException, so caller code
            // after Export does not run.
            HttpContext.Current.Response.End();


        }


        /// <summary>
        /// Get DataTable From Excel
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static DataTable ExecuteDataTable(string filePath)
        {
            // A workbook that lists no sheets gives an empty DataTable. Errors from ExecuteDataSet
            // propagate after being logged there.
            DataSet ds = ExecuteDataSet(filePath, string.Empty);

            if (ds.Tables.Count > 0)
            {
                return ds.Tables[0];
            }
            return (new DataTable());
        }

        /// <summary>
        /// Change Excel to DataTable
        /// </summary>
        /// <param name="fileUpload">fileupload object</param>
        /// <returns></returns>
        public static DataTable ExecuteDataTable(FileUpload fileUpload)
        {

            return ExecuteDataTable(fileUpload, null);
        }

        /// <summary>
        /// Change Excel to DataTable
        /// </summary>
        /// <param name="fileUpload">fileupload object</param>
        /// <param name="columns">columns collections</param>
        /// <returns></returns>
        public static DataTable ExecuteDataTable(FileUpload fileUpload, string[] columns)
        {
            DataTable dt = new DataTable();

            string fileName = "";
            if (fileUpload.HasFile)             //判断文件是否获得（是否带有路径）
            {
                fileName = fileUpload.FileName;   //获取文件名称
            }
            else
            {
                // Without an uploaded file nothing is saved, and the caller gets a plain
                // Exception.
                throw new Exception("请选择文件.\nPlease select file. ");
            }

            //取文件名与扩展名        
            // A unique part keeps uploads made at the same moment apart, and the saved file always
            // ends in an Excel extension, whatever the uploaded name ends in.
            string time = DateTime.Now.ToString("yyyy-MM-dd-hhmmss") + "-" + Guid.NewGuid().ToString("N");
            // Only a name ending in .xlsx, in any case, keeps that extension. Everything else is
            // saved as .xls. The lower-case extension lets ExecuteDataSet's case-sensitive ".xlsx"
            // check pick the matching provider.
            string extension = fileName.EndsWith(".xlsx", StringComparison.OrdinalIgnoreCase) ? ".xlsx" : ".xls";
            //修改文件名
            string newFileName = time + extension;

            //取得文件的目标路径
            string filePath = HttpContext.Current.Request.PhysicalApplicationPath + "File\\\\";

            //检验无此目录则创建
            if (!Directory.Exists(filePath))
            {
                // The folder is created on the first upload if it is missing.
                Directory.CreateDirectory(filePath);
            }

            string targetPath = filePath + newFileName;

            //保存文件
            fileUpload.SaveAs(targetPath);

            try
            {
                dt = ExecuteDataTable(targetPath, columns);
            }
            finally
            {
                // The saved copy is deleted whether reading succeeded or threw, so uploads do not
                // pile up in the folder.
                File.Delete(targetPath);
            }
            return dt;
        }

        /// <summary>
        /// Change Excel to DataTable
        /// </summary>
        /// <param name="filePath">excel file path</param>
        /// <param name="columns">columns collections</param>
        /// <returns></returns>
        public static DataTable ExecuteDataTable(string filePath, string[] columns)
        {
            DataTable dt = new DataTable();
            try
            {
                DataSet ds = ExecuteDataSet(filePath, string.Empty);

                if (ds.Tables.Count > 0)
                {
                    dt = ds.Tables[0];
                    if (columns != null)
                    {
                        for (int i = 0; i < columns.Length; i++)
                        {
                            // Names apply by position: columns[0] renames the first column. Fewer
                            // names leave the remaining columns as they are. More names than
                            // columns, or a name already used by another column, throw.
                            dt.Columns[i].ColumnName = columns[i];
                        }
                    }

                }
                return dt;
            }
            catch (Exception ex)
            {
                // ExecuteDataSet has already logged its own failures, so an error from there is
                // logged twice before it reaches the caller.
                LogUtil.Error(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Change Excel to DataSet
        /// </summary>
        /// <param name="filePath">excel file path</param>
        /// <returns></returns>
        public static DataSet ExecuteDataSet(string filePath)
        {
            return ExecuteDataSet(filePath, string.Empty);
        }

        /// <summary>
        /// Change Excel to DataSet
        /// </summary>
        /// <param name="filePath">excel file path</param>
        /// <param name="sql">query sql</param>
        /// <returns></returns>
        public static DataSet ExecuteDataSet(string filePath, string sql)
        {
            string connStr = "";
            // Any path containing ".xlsx" after its first character selects ACE 12.0. Anything
            // else, including an upper-case ".XLSX", uses Jet 4.0 with Excel 8.0. HDR=YES takes
            // the first row as column names, and IMEX=1 reads mixed-type columns as text.
            if (filePath.IndexOf(".xlsx") > 0)
            {
                connStr = "Provider=Microsoft.Ace.OleDb.12.0;data source=" + filePath + ";Extended Properties='Excel 12.0;HDR=YES;IMEX=1'";
            }
            else
            {
                connStr = "Provider=Microsoft.Jet.OleDb.4.0;data source=" + filePath + ";Extended Properties='Excel 8.0;HDR=YES;IMEX=1'";
            }

            OleDbConnection conn = null;
            DataSet ds = new DataSet();
            try
            {
                conn = new OleDbConnection(connStr);
                conn.Open();
                OleDbDataAdapter ad = new OleDbDataAdapter();

                string cmdText = "";
                if (string.IsNullOrEmpty(sql))
                {
                    DataTable schemaTable = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null);
                    for (int i = 0; i < schemaTable.Rows.Count; i++)
                    {
                        //表名
                        string tableName = schemaTable.Rows[i][2].ToString().Trim();
                        // Two sheets give the text "Select * From [Sheet1$];Select * From
                        // [Sheet2$];". A caller-supplied sql replaces this text entirely.
                        cmdText = cmdText + "Select * From   [" + tableName + "];";
                    }
                }
                else
                {
                    cmdText = sql;
                }

                OleDbCommand comm = new OleDbCommand(cmdText, conn);

                ad.SelectCommand = comm;
                // The command text doubles as the source table name, so callers reach the filled
                // tables by index.
                ad.Fill(ds, cmdText);
                conn.Close();
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex);
                throw ex;
            }
            finally
            {
                if (conn != null)
                {
                    // Closing again in the finally also covers a Fill that threw. Close on an
                    // already closed connection does nothing.
                    conn.Close();
                }
            }

            return ds;
        }



    }
}
