/*
 * Does the same work as the Access class against SQL Server through SqlClient. It lists user
 * tables, reads their columns schema, builds drop, create and insert script text, and runs
 * commands, scalar queries and data-set queries. All methods share one connection, which each
 * opens on demand and closes in a finally block. The differences lie in how SQL Server reports
 * schema values and in how failures come back to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data.SqlClient;
using System.Data;
using System.Collections;

namespace welrevan.Data
{
    /// <summary>
    /// sql数据库操作类
    /// </summary>
    public class sqldata
    {
        /// <summary>
        /// Shared by every method; each call opens it when closed and closes it before returning.
        /// </summary>
        SqlConnection conn;

        public sqldata(string connstr)
        {
            conn = new SqlConnection(connstr);
        }
        public DataTable dtGetSchemaTables()
        {
            return doGetSchema(null);
        }
        public DataTable dtGetSchemaTables(string table)
        {
            return doGetSchema(table);
        }
        /// <summary>
        /// A table name restricts the columns collection through its third slot, the table name.
        /// Null returns the tables collection instead.
        /// </summary>
        private DataTable doGetSchema(string table)
        {
            try
            {
                DataTable dt;
                if (conn.State != System.Data.ConnectionState.Open)
                    conn.Open();
                if (table != null)
                    dt = conn.GetSchema("columns", new string[] { null, null, table });
                else
                    dt = conn.GetSchema("tables");

                return dt;
            }
            catch (Exception ex)
            {
                // Rethrows a new exception that carries only the original message.
                throw new Exception(ex.Message);
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// 获取数据库的所有表架构
        /// </summary>
        /// <returns></returns>
        public DataRow[] drGetSchema()
        {
            // The tables collection has no ORDINAL_POSITION, so its rows are sorted by name.
            return dtGetSchemaTables().Select("", "TABLE_NAME asc");

        }
        /// <summary>
        /// 获取某张表的架构
        /// </summary>
        /// <returns></returns>
        public DataRow[] drGetSchema(string table)
        {
            // Sorts the column rows by their position in the table.
            return dtGetSchemaTables(table).Select("", "ORDINAL_POSITION asc");

        }
        /// <summary>
        /// 获取数据库的所有表名
        /// </summary>
        /// <returns></returns>
        public string[] getTables()
        {
            try
            {
                ArrayList arry = new ArrayList();
                // Takes only user tables (XType U) from the system catalog, skips dtproperties,
                // and sorts by name, which fixes the order of every later statement.
                string sql = "Select Name FROM SysObjects Where XType='U' and name!='dtproperties' orDER BY Name";
                // ds closes the connection itself; the later close in the finally block does
                // nothing on an already closed connection.
                DataTable dt = ds(CommandType.Text, sql, null).Tables[0];

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    arry.Add(dt.Rows[i][0].ToString().Trim());
                }
                return (string[])arry.ToArray(typeof(string));
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                conn.Close();
            }
        }
        /// <summary>
        /// 备份数据库，根据表架构
        /// </summary>
        /// <returns></returns>
        public string bkDataBase(bool backData)
        {
            // Follows the same statement order as the Access version: all drops, then all creates,
            // then the inserts when backData is true.
            string[] tbnames = getTables();//获取所有表名
            DataTable dt;
            string create_sql = "";
            //先删除表
            for (int i = 0; i < tbnames.Length; i++)
            {
                create_sql += "drop table " + QuoteName(tbnames[i].ToString());
            }

            //创建架构
            for (int i = 0; i < tbnames.Length; i++)
            {
                //获取架构
                dt = dtGetSchemaTables(tbnames[i].ToString());
                // Ordering by position makes the create statement list the columns in table order.
                DataRow[] tb = dt.Select("", "ORDINAL_POSITION asc");

                //组合创建架构语句
                string csql = "create table " + QuoteName(tbnames[i].ToString()) + "(";
                for (int k = 0; k < tb.Length; k++)
                {
                    // A comma goes before every column but the first, wherever id stands.
                    if (k > 0)
                        csql += ",";
                    if (tb[k]["COLUMN_NAME"].ToString().Trim().ToLower() == "id")
                    {
                        csql += "id int not null IDENTITY PRIMARY KEY";
                      
                    }
                    else
                    {

                        string IsNullable = "";
                        string DataTypeGo = "";
                        string DataDefault = "";
                        // SQL Server reports nullability as YES or NO, unlike the true and false
                        // of the Access provider.
                        if (tb[k]["IS_NULLABLE"].ToString().Trim().ToLower() == "no")
                            IsNullable = " not null";

                        // Here DATA_TYPE holds the type name itself, so no code lookup is needed.
                        DataTypeGo = tb[k]["DATA_TYPE"].ToString().Trim();
                        // The char and binary types get their CHARACTER_MAXIMUM_LENGTH in
                        // parentheses, -1 being max, so nvarchar with length 50 becomes
                        // nvarchar(50); decimal and numeric get precision and scale. Every other
                        // type, such as ntext, int, datetime, bit or float, is written bare.
                        string length = tb[k]["CHARACTER_MAXIMUM_LENGTH"].ToString().Trim();
                        if (DataTypeGo.EndsWith("char") || DataTypeGo.EndsWith("binary"))
                            DataTypeGo = DataTypeGo + "(" + (length == "-1" ? "max" : length) + ")";
                        else if (DataTypeGo == "decimal" || DataTypeGo == "numeric")
                            DataTypeGo = DataTypeGo + "(" + tb[k]["NUMERIC_PRECISION"].ToString().Trim() + "," + tb[k]["NUMERIC_SCALE"].ToString().Trim() + ")";
                        DataTypeGo = " "+DataTypeGo;

                        // The server wraps defaults in parentheses, and the wrapping ones are
                        // removed here, so ((0)) becomes 0, ('abc') becomes 'abc' and
                        // (getdate()) becomes getdate().
                        string def = tb[k]["COLUMN_DEFAULT"].ToString().Trim();
                        while (def.StartsWith("(") && def.EndsWith(")"))
                            def = def.Substring(1, def.Length - 2);
                        if (def != "")
                            DataDefault = " default " + def;


                        csql += tb[k]["COLUMN_NAME"].ToString().Trim() + DataTypeGo + IsNullable + DataDefault;
                    }
                }
                create_sql += csql + ")";
            }
            //是否备份数据
            if (backData)
            {
                //填充表数据
                for (int i = 0; i < tbnames.Length; i++)
                {
                    string strsql = "select * from " + QuoteName(tbnames[i].ToString());
                    dt = ds(CommandType.Text, strsql, null).Tables[0];
                    // Every column is kept, id too, so the restored rows keep their ids and the
                    // references between tables. The create statement makes id an identity
                    // column, which takes given values only while identity_insert is on.
                    string[] colname = new string[dt.Columns.Count];
                    int k = 0;
                    string identity = "";
                    for (int j = 0; j < dt.Columns.Count; j++)
                    {
                        colname[j] = dt.Columns[j].ColumnName.Trim();
                        if (colname[j].ToLower() == "id")
                            identity = "set identity_insert " + QuoteName(tbnames[i].ToString());
                    }
                    if (identity != "")
                        create_sql += identity + " on ";
                    for (int j = 0; j < dt.Rows.Count; j++)
                    {
                        create_sql += "insert into " + QuoteName(tbnames[i].ToString()) + "(";
                        string column = "";
                        string value = "";
                        for (k = 0; k < colname.Length; k++)
                        {
                            column += colname[k].ToString() + ",";
                            // The value is kept as it is: a single quote is doubled inside the
                            // quotes placed around it, and a null stays null.
                            object cv = dt.Rows[j][colname[k].ToString()];
                            if (cv == DBNull.Value)
                                value += "null,";
                            else
                                value += "'" + cv.ToString().Replace("'", "''") + "',";
                        }
                        column = column.Remove(column.Length - 1);
                        value = value.Remove(value.Length - 1);
                        create_sql += column + ") values(" + value + ")";


                    }
                    if (identity != "")
                        create_sql += identity + " off ";

                }
            }

            //返回生成语句
            return create_sql;
        }

        /// <summary>
        /// 根据数据架构，恢复数据库
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public string reDataBase(string sql)
        {
            // Returns OK on success or the error message from Operate.
            return Operate(CommandType.Text, sql, null);
        }
        /// <summary>
        /// Returns OK on success. Any failure is caught, and its message is returned instead.
        /// </summary>
        public string Operate(CommandType cmdType, string cmdText, SqlTransaction trans, params SqlParameter[] cmdParms)
        {
            try
            {
                SqlCommand cmd = new SqlCommand();
                PrepareCommand(cmd, conn, trans, cmdType, cmdText, cmdParms);
                cmd.ExecuteNonQuery();
                return "OK";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            finally
            {
                conn.Close();
            }
        }
        /// <summary>
        /// Unlike the Access version, failures are rethrown as a new exception carrying the
        /// message. A query with no row also throws, because ExecuteScalar gives null.
        /// </summary>
        public string Select(CommandType cmdType, string cmdText, SqlTransaction trans, params SqlParameter[] cmdParms)
        {
            try
            {
                SqlCommand cmd = new SqlCommand();
                PrepareCommand(cmd, conn, trans, cmdType, cmdText, cmdParms);
                return cmd.ExecuteScalar().ToString();

            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);

            }
            finally
            {
                conn.Close();
            }
        }
        /// <summary>
        /// Fills a DataSet with one table named killwen. Because the connection is opened first,
        /// Fill leaves it open, so the finally block closes it.
        /// </summary>
        public DataSet ds(CommandType cmdType, string cmdText, SqlTransaction trans, params SqlParameter[] cmdParms)
        {
            try
            {
                if (conn.State != System.Data.ConnectionState.Open)
                    conn.Open();

                SqlDataAdapter adapter = new SqlDataAdapter(cmdText, conn);
                adapter.SelectCommand.CommandType = cmdType;  //执行命令的类型

                if (trans != null)
                    adapter.SelectCommand.Transaction = trans;

                if (cmdParms != null)
                {
                    // Parameters are added in array order.
                    foreach (SqlParameter parm in cmdParms)//禁止SQL注入
                        adapter.SelectCommand.Parameters.Add(parm);
                }
                DataSet ds = new DataSet();
                adapter.Fill(ds, "killwen");
                return ds;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Brackets a name and doubles any ] inside it, so a]b becomes [a]]b]. A null name gives
        /// [].
        /// </summary>
        private static string QuoteName(string name)
        {
            return "[" + (name ?? "").Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Opens the shared connection if needed; callers close it in their own finally blocks.
        /// </summary>
        private void PrepareCommand(SqlCommand cmd, SqlConnection conn, SqlTransaction trans, CommandType cmdType, string cmdText, SqlParameter[] cmdParms)
        {
            if (conn.State != System.Data.ConnectionState.Open)
                conn.Open();
            cmd.Connection = conn;
            cmd.CommandText = cmdText;
            if (trans != null)
                cmd.Transaction = trans;
            cmd.CommandType = cmdType;

            if (cmdParms != null)
            {
                foreach (SqlParameter parm in cmdParms)
                    cmd.Parameters.Add(parm);
            }
        }
    }
}
