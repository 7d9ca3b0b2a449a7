/*
 * Routes database work to one of two helpers based on the connection string given to the
 * constructor. The constructor lowercases that string and sets at most one of the two flags. If
 * the string is a file path, it sets up the access helper; if it names a server or database, it
 * sets up the sqldata helper. Every public method then checks isAccess first, then isSqlData, and
 * forwards the call to the helper that was set up. When neither flag is set, every method returns
 * null.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;

namespace welrevan.Data
{
    /// <summary>
    /// 基础data链接类
    /// </summary>
    public class linkData
    {
        /// <summary>
        /// Only assigned when isAccess is set, so it is only used behind that flag.
        /// </summary>
        private access ac;
        private sqldata sd;
        /// <summary>
        /// These flags never both become true, because the constructor uses an else-if. If both
        /// stay false, the string was not recognised.
        /// </summary>
        private bool isAccess = false;
        private bool isSqlData = false;


        /// <summary>
        /// 数据库链接字符串
        /// </summary>
        /// <param name="connstr"></param>
        public linkData(string connstr)
        {

            // Lowercasing first lets "Server" or "DATABASE" match the checks below. The helpers
            // also receive this lowercased text. A null argument throws here.
            connstr = connstr.ToLower();

            // The path test runs first, so a path such as "d:\database\site.mdb" goes to Access
            // even though it also contains "database".
            if (connstr.Contains(":\\"))
            {
                isAccess = true;
                // The whole input becomes the Data Source, so in this branch it must be a bare
                // file path rather than a full connection string.
                ac = new access("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + connstr + ";Persist Security Info=False");
            }
            else if (connstr.Contains("server") || connstr.Contains("database"))
            {
                isSqlData = true;
                // The lowercased string is passed on as the SQL Server connection string.
                sd = new sqldata(connstr);
            }
        }

        /// <summary>
        /// 获取表名
        /// </summary>
        /// <returns></returns>
        public DataTable dtGetSchemaTables()
        {
            // The Access check always comes before the SQL check.
            if (isAccess)
            {
                return ac.dtGetSchemaTables();
            }
            else  if (isSqlData)
            {
                return sd.dtGetSchemaTables();
            }

            // Reached only when the constructor matched neither pattern.
            return null;
        }
        /// <summary>
        /// 带条件查询返回一个 查询的表数据
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        public DataTable dtGetSchemaTables(string table)
        {
            if (isAccess)
            {
                // The table name is passed to the helper unchanged.
                return ac.dtGetSchemaTables(table);
            }
            else if (isSqlData)
            {
                return sd.dtGetSchemaTables(table);
            }

            return null;
        }

        /// <summary>
        /// 不带条件查询表的主要数据
        /// </summary>
        /// <returns></returns>
        public DataRow[] drGetSchema()
        {
            if (isAccess)
            {
                return ac.drGetSchema();
            }
            else if (isSqlData)
            {
                return sd.drGetSchema();
            }

            // A null array here means the connection type was not recognised.
            return null;
        }
        /// <summary>
        /// 带条件查询表的主要数据
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        public DataRow[] drGetSchema(string table)
        {
            if (isAccess)
            {
                return ac.drGetSchema( table );
            }
            else if (isSqlData)
            {
                return sd.drGetSchema(table);
            }

            return null;
        }
        /// <summary>
        /// Returns the helper's table names, or null if no helper was set up.
        /// </summary>
        public string[] getTables()
        {
            if (isAccess)
            {
                return ac.getTables();
            }
            else if (isSqlData)
            {
                return sd.getTables();
            }
            return null;
        }

        /// <summary>
        /// The flag is handed to the chosen helper, and the helper's result string is returned as
        /// is.
        /// </summary>
        public string bkDataBase(bool backData)
        {
            if (isAccess)
            {
                return ac.bkDataBase(backData);
            }
            else if (isSqlData)
            {
                return sd.bkDataBase(backData);
            }
            return null;
        }
        /// <summary>
        /// Only the Access branch does any work. The SQL branch gives null, just as an unrecognised
        /// string does.
        /// </summary>
        public string bkDataBase(string optype, string table, string id)
        {
            if (isAccess)
            {
                return ac.bkDataBase(optype, table,id);
            }
            else if (isSqlData)
            {
                return null;
            }


            return null;
        }
        public string reDataBase(string sql)
        {
            if (isAccess)
            {
                // The sql text goes straight to the helper.
                return ac.reDataBase(sql);
            }
            else if (isSqlData)
            {
                return sd.reDataBase( sql );
            }
            return null;
        }

        /// <summary>
        /// 操作语句/过程，返回操作影响结果的 字符串
        /// </summary>
        /// <param name="cmdType">命令类型</param>
        /// <param name="cmdText">操作语句/过程</param>
        /// <param name="Placeholder">占位符</param>
        /// <returns></returns>
        public string Operate(CommandType cmdType, string cmdText, string Placeholder)
        {
            if (isAccess)
            {
                // The helper receives null and an empty parameter array, so no parameters are
                // bound. cmdText runs exactly as given.
                return ac.Operate( cmdType , cmdText , null , new OleDbParameter[] { });
            }
            else if (isSqlData)
            {
                // The SQL path is called the same way, with an empty SqlParameter array.
                return sd.Operate(cmdType, cmdText, null, new SqlParameter[] { });
            }
            return null;
        }
        /// <summary>
        /// 查询语句/过程，返回查询内容的 字符串
        /// </summary>
        /// <param name="cmdType">命令类型</param>
        /// <param name="cmdText">查询语句/过程</param>
        /// <param name="Placeholder">占位符</param>
        /// <returns></returns>
        public string Select(CommandType cmdType, string cmdText, string Placeholder)
        {
            if (isAccess)
            {
                // Same call pattern as Operate, but the result is the helper's query-content
                // string.
                return ac.Select(cmdType, cmdText, null, new OleDbParameter[] { });
            }
            else if (isSqlData)
            {
                return sd.Select(cmdType, cmdText, null, new SqlParameter[] { });
            }
            return null;
        }
        /// <summary>
        /// 查询语句/过程，返回查询内容的 DataSet
        /// </summary>
        /// <param name="cmdType">命令类型</param>
        /// <param name="cmdText">查询语句/过程</param>
        /// <param name="Placeholder">占位符</param>
        /// <returns></returns>
        public DataSet ds(CommandType cmdType, string cmdText, string Placeholder)
        {
            if (isAccess)
            {
                // Returns the helper's DataSet. The argument pattern matches Select.
                return ac.ds(cmdType, cmdText, null, new OleDbParameter[] { });
            }
            else if (isSqlData)
            {
                return sd.ds(cmdType, cmdText, null, new SqlParameter[] { });
            }
            // Callers must handle null when the connection type was not recognised.
            return null;
        }

        /// <summary>
        /// 带参数的操作语句,values依次对应@p0,@p1...
        /// </summary>
        public string Operate(CommandType cmdType, string cmdText, string Placeholder, params object[] values)
        {
            if (isAccess)
                return ac.Operate(cmdType, cmdText, null, parms(values, (n, v) => new OleDbParameter(n, v)));
            else if (isSqlData)
                return sd.Operate(cmdType, cmdText, null, parms(values, (n, v) => new SqlParameter(n, v)));
            return null;
        }
        /// <summary>
        /// 带参数的查询语句,返回查询内容的字符串
        /// </summary>
        public string Select(CommandType cmdType, string cmdText, string Placeholder, params object[] values)
        {
            if (isAccess)
                return ac.Select(cmdType, cmdText, null, parms(values, (n, v) => new OleDbParameter(n, v)));
            else if (isSqlData)
                return sd.Select(cmdType, cmdText, null, parms(values, (n, v) => new SqlParameter(n, v)));
            return null;
        }
        /// <summary>
        /// 带参数的查询语句,返回查询内容的 DataSet
        /// </summary>
        public DataSet ds(CommandType cmdType, string cmdText, string Placeholder, params object[] values)
        {
            if (isAccess)
                return ac.ds(cmdType, cmdText, null, parms(values, (n, v) => new OleDbParameter(n, v)));
            else if (isSqlData)
                return sd.ds(cmdType, cmdText, null, parms(values, (n, v) => new SqlParameter(n, v)));
            return null;
        }
        private static T[] parms<T>(object[] values, Func<string, object, T> make)
        {
            T[] p = new T[values.Length];
            for (int i = 0; i < p.Length; i++) p[i] = make("@p" + i, values[i]);
            return p;
        }
    }
}
