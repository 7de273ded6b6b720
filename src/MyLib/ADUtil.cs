/*
 * Lists directory user objects as a table of strings and checks whether a name and password can
 * bind to a directory path. GetUsers searches below the entry for objectClass=user, takes its
 * columns from the attribute names of the first result and writes one row per result.
 * TryAuthenticate binds a throwaway entry and turns any exception into false.
 */
using System;
using System.Data;
using System.DirectoryServices;

namespace MyLib
{
    public class ADUtil
    {
        public static DataTable GetUsers(string path, string userName, string password)
        {
            DirectoryEntry entry = new DirectoryEntry(path, userName, password);

            DataTable dt = new DataTable();

            DirectorySearcher searcher = new DirectorySearcher(entry);

            searcher.Filter = "(objectClass=user)";

            // Counts the results handled so far. Only the first pass, while it is still 0, adds
            // columns, so an empty search returns a table with no columns and no rows.
            int i = 0;

            SearchResultCollection results = searcher.FindAll();

            foreach (SearchResult oUser in results)
            {
                DirectoryEntry enUser = oUser.GetDirectoryEntry();

                // The columns are the attributes of the first user found.
                if (i == 0)
                {
                    foreach (String prop in enUser.Properties.PropertyNames)
                        dt.Columns.Add(prop);
                }

                i++;

                DataRow dr = dt.NewRow();

                // A user who lacks one of the first user's attributes gets an empty cell.
                foreach (DataColumn dc in dt.Columns)
                {
                    PropertyValueCollection values = enUser.Properties[dc.ColumnName];
                    // Only the first value of a multi-valued attribute is kept, and an attribute
                    // that only later users have gets no column.
                    dr[dc] = values.Count > 0 ? ConvertUtil.ToString(values[0]) : "";
                }

                dt.Rows.Add(dr);
            }

            results.Dispose();
            searcher.Dispose();
            entry.Dispose();
            return dt;
        }

        public static bool TryAuthenticate(string path, string userName, string password)
        {
            bool authenticated = false;

            try
            {
                // Creating a DirectoryEntry does not contact the server. RefreshCache makes it
                // bind, so wrong credentials throw inside this block rather than later.
                using (DirectoryEntry authEntry = new DirectoryEntry(path, userName, password))
                {
                    //Force authentication
                    //强制使用授权
                    authEntry.RefreshCache();
                }

                authenticated = true;
            }
            catch
            {
                //Failed...
                authenticated = false;
            }
            // A wrong password, an unreachable server and a malformed path all end in false, so
            // false does not tell them apart.
            return authenticated;
        }
    }
}
