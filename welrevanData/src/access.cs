/*
 * Reads an Access database's schema through an OleDb connection and turns it into script text:
 * drop, create and insert statements, either for one table or for every table at once. The schema
 * helpers feed the script builders, which read rows through ds. reDataBase sends such text back
 * through Operate. Operate, Select and ds all run on the single shared connection. Every public
 * method opens that connection when it is closed and closes it again in a finally block, so no
 * call leaves it open for the next one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data.OleDb;
using System.Data;
using System.Collections;

namespace welrevan.Data
{
    /// <summary>
    /// ACCESS数据库操作类
    /// </summary>
    public class access
    {
        /// <summary>
        /// Single connection shared by all methods. Each method opens it on demand and closes it
        /// before returning, so callers never manage its state.
        /// </summary>
        OleDbConnection conn;

        public access(string connstr)
        {
            // Only creates the connection object; nothing is opened until a method needs it.
            conn = new OleDbConnection(connstr);
        }
        public DataTable dtGetSchemaTables()
        {
            return  doGetSchema(null);
        }
        public DataTable dtGetSchemaTables(string table)
        {
           return doGetSchema(table);
        }
        /// <summary>
        /// With a table name, returns that table's columns schema; with null, returns the tables
        /// schema. The third restriction slot of the columns collection is the table name, so the
        /// two leading nulls leave catalog and schema unrestricted.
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

                // The returned table is already filled in memory, so it stays readable after the
                // finally block closes the connection.
                return dt ;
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
            // The empty filter keeps every row; the tables schema has no ORDINAL_POSITION, so the
            // rows are sorted by name.
            return  dtGetSchemaTables().Select("", "TABLE_NAME asc");
          
        }
        /// <summary>
        /// 获取某张表的架构
        /// </summary>
        /// <returns></returns>
        public DataRow[] drGetSchema(string table)
        {
            // Orders the column rows by their position in the table, which the script builders
            // rely on to write columns in table order.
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
                //打开链接
                if (conn.State != System.Data.ConnectionState.Open)
                    conn.Open();

                ArrayList arry = new ArrayList();

                DataTable dt = conn.GetSchema("tables");
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Only rows whose trimmed TABLE_TYPE is exactly TABLE are kept; entries of any
                    // other type, such as VIEW, are left out.
                    if (dt.Rows[i]["TABLE_TYPE"].ToString().Trim()== "TABLE")
                        arry.Add(dt.Rows[i]["TABLE_NAME"].ToString().Trim());
                }
                // Gives an empty array when no row matches.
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
        /// 根据表结构，备份数据库
        /// </summary>
        /// <param name="optype">操作类型</param>
        /// <param name="table">表名</param>
        /// <param name="id">id值，增删使用</param>
        /// <returns></returns>
        public string bkDataBase(string optype, string table, string id)
        {
            // Stays empty when optype is none of drop, create or insert, so an unknown operation
            // returns an empty string.
            string ret = "";
            if (optype == "drop")
                ret = "drop table " + QuoteName(table) + ";";
            else if (optype == "create")
            {
                string csql = "create table " + QuoteName(table) + "(";
                DataRow[] tb = drGetSchema(table);
                // A column named id, in any letter case, is always written as the identity primary
                // key; a comma goes before every column but the first. For example, id followed
                // by a non-nullable text column name of length 50 gives create table [t](id int
                // not null IDENTITY PRIMARY KEY,name nvarchar(50) not null).
                for (int i = 0; i < tb.Length; i++)
                {
                    if (i > 0)
                        csql += ",";
                    if (tb[i]["COLUMN_NAME"].ToString().Trim().ToLower() == "id")
                    {
                        csql += "id int not null IDENTITY PRIMARY KEY";

                    }
                    else
                    {

                        string IsNullable = "";
                        string DataTypeGo = "";
                        string DataDefault = "";
                        // The Access provider reports nullability as true or false, so only false
                        // adds not null.
                        if (tb[i]["IS_NULLABLE"].ToString().Trim().ToLower() == "false")
                            IsNullable = " not null";
                        // Each Access type code is written as its type: short integer, integer,
                        // single, double, currency, date, yes/no, byte and text.
                        if (tb[i]["DATA_TYPE"].ToString().Trim() == OleDbType.SmallInt.ToString("d"))   //smallint
                            DataTypeGo = " smallint";
                        else if (tb[i]["DATA_TYPE"].ToString().Trim() == OleDbType.Integer.ToString("d"))   //int
                            DataTypeGo = " int";
                        else if (tb[i]["DATA_TYPE"].ToString().Trim() == OleDbType.Single.ToString("d"))   //real
                            DataTypeGo = " real";
                        else if (tb[i]["DATA_TYPE"].ToString().Trim() == OleDbType.Double.ToString("d"))   //float
                            DataTypeGo = " float";
                        else if (tb[i]["DATA_TYPE"].ToString().Trim() == OleDbType.Currency.ToString("d"))   //money
                            DataTypeGo = " money";
                        else if (tb[i]["DATA_TYPE"].ToString().Trim() == OleDbType.Boolean.ToString("d"))   //bit
                            DataTypeGo = " bit";
                        else if (tb[i]["DATA_TYPE"].ToString().Trim() == OleDbType.UnsignedTinyInt.ToString("d"))   //tinyint
                            DataTypeGo = " tinyint";
                        else if (tb[i]["DATA_TYPE"].ToString().Trim() == OleDbType.Date.ToString("d"))  //datetime
                            DataTypeGo = " datetime";
                        else if (tb[i]["DATA_TYPE"].ToString().Trim() == OleDbType.WChar.ToString("d"))  //nvarchar
                        {
                            // A maximum length of 0 is written as ntext; any other length is
                            // copied into nvarchar(n).
                            if (tb[i]["CHARACTER_MAXIMUM_LENGTH"].ToString().Trim() == "0")
                                DataTypeGo = " ntext";
                            else
                                DataTypeGo = " nvarchar(" + tb[i]["CHARACTER_MAXIMUM_LENGTH"].ToString().Trim() + ")";
                        }

                        // The default text is copied exactly as the provider reports it, with no
                        // quoting or conversion.
                        if (tb[i]["COLUMN_HASDEFAULT"].ToString().Trim().ToLower() == "true")
                            DataDefault = " default " + tb[i]["COLUMN_DEFAULT"].ToString().Trim();



                        // Column names are written without brackets, unlike the table name.
                        csql += tb[i]["COLUMN_NAME"].ToString().Trim() + DataTypeGo + IsNullable + DataDefault;
                    }
                }
                ret = csql + ");";

            }
            else if (optype == "insert")
            {
                // The ? is a positional OleDb placeholder, so the @id name does not decide the
                // binding. The id value is passed as a parameter and never spliced into the text.
                string strsql = "select * from " + QuoteName(table) + " where id=?";
                DataTable dt = ds(CommandType.Text, strsql, null, new OleDbParameter("@id", id)).Tables[0];
                // When no row has that id, the method returns null rather than an empty string.
                if (dt.Rows.Count > 0)
                {
                    ret = "insert into " + QuoteName(table) + "(";
                    string column = "";
                    string value = "";
                    // Every column including id is written, and each value is quoted as text
                    // whatever its type. For example, a row with id 5 and name a'b gives insert
                    // into [t](id,name) values('5','a''b');
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        column += dt.Columns[i].ColumnName + ",";
                        // The value is kept as it is: a single quote is doubled so the value fits
                        // between the single quotes placed around it, and a null stays null.
                        if (dt.Rows[0][i] == DBNull.Value)
                            value += "null,";
                        else
                            value += "'" + dt.Rows[0][i].ToString().Replace("'", "''") + "',";
                    }
                    // Drops the trailing comma left by the loop.
                    column = column.Remove(column.Length - 1);
                    value = value.Remove(value.Length - 1);
                    ret += column + ") values(" + value + ");";
                }
                else
                    return null;
            }
            return ret;
        }

        /// <summary>
        /// 备份数据库，根据表架构
        /// </summary>
        /// <returns></returns>
        public string bkDataBase(bool backData)
        {
            // All drop statements come first, then every create, then the inserts, each group
            // following the order in which getTables returns the names.
            string[] tbnames = getTables();//获取所有表名

            string create_sql = "";

            //先删除表
            for (int i = 0; i < tbnames.Length; i++)
            {
                // Each statement ends with a semicolon, which reDataBase splits the script on.
                create_sql += "drop table " + QuoteName(tbnames[i].ToString()) + ";";
            }

            //创建架构
            for (int i = 0; i < tbnames.Length; i++)
            {
                //获取架构
                DataRow[] tb = drGetSchema(tbnames[i].ToString());

                //组合创建架构语句
                string csql = "create table " + QuoteName(tbnames[i].ToString()) + "(";
                // Uses the same column rules as the create branch of the per-table overload: id
                // becomes the identity primary key, and a comma goes before every column but the
                // first.
                for (int k = 0; k < tb.Length; k++)
                {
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
                        if (tb[k]["IS_NULLABLE"].ToString().Trim().ToLower() == "false")
                            IsNullable = " not null";
                        if (tb[k]["DATA_TYPE"].ToString().Trim() == OleDbType.SmallInt.ToString("d"))   //smallint
                            DataTypeGo = " smallint";
                        else if (tb[k]["DATA_TYPE"].ToString().Trim() == OleDbType.Integer.ToString("d"))   //int
                            DataTypeGo = " int";
                        else if (tb[k]["DATA_TYPE"].ToString().Trim() == OleDbType.Single.ToString("d"))   //real
                            DataTypeGo = " real";
                        else if (tb[k]["DATA_TYPE"].ToString().Trim() == OleDbType.Double.ToString("d"))   //float
                            DataTypeGo = " float";
                        else if (tb[k]["DATA_TYPE"].ToString().Trim() == OleDbType.Currency.ToString("d"))   //money
                            DataTypeGo = " money";
                        else if (tb[k]["DATA_TYPE"].ToString().Trim() == OleDbType.Boolean.ToString("d"))   //bit
                            DataTypeGo = " bit";
                        else if (tb[k]["DATA_TYPE"].ToString().Trim() == OleDbType.UnsignedTinyInt.ToString("d"))   //tinyint
                            DataTypeGo = " tinyint";
                        else if (tb[k]["DATA_TYPE"].ToString().Trim() == OleDbType.Date.ToString("d"))  //datetime
                            DataTypeGo = " datetime";
                        else if (tb[k]["DATA_TYPE"].ToString().Trim() == OleDbType.WChar.ToString("d"))  //nvarchar
                        {
                            if (tb[k]["CHARACTER_MAXIMUM_LENGTH"].ToString().Trim() == "0")
                                DataTypeGo = " ntext";
                            else
                                DataTypeGo = " nvarchar(" + tb[k]["CHARACTER_MAXIMUM_LENGTH"].ToString().Trim() + ")";
                        }

                        if (tb[k]["COLUMN_HASDEFAULT"].ToString().Trim().ToLower() == "true")
                            DataDefault = " default " + tb[k]["COLUMN_DEFAULT"].ToString().Trim();



                        csql += tb[k]["COLUMN_NAME"].ToString().Trim() + DataTypeGo + IsNullable + DataDefault;
                    }
                }
                create_sql += csql + ");";
            }
            //是否备份数据
            if (backData)
            {
                //填充表数据
                for (int i = 0; i < tbnames.Length; i++)
                {
                    // Reads every row of the table into memory at once through ds.
                    string strsql = "select * from " + QuoteName(tbnames[i].ToString());
                    DataTable dt = ds(CommandType.Text, strsql, null).Tables[0];
                    // Every column is kept, id too: Access takes given values for an identity column,
                    // so the restored rows keep their ids and the references between tables.
                    string[] colname = new string[dt.Columns.Count];
                    int k = 0;
                    for (int j = 0; j < dt.Columns.Count; j++)
                        colname[j] = dt.Columns[j].ColumnName.Trim();
                    // Each row becomes its own insert.
                    for (int j = 0; j < dt.Rows.Count; j++)
                    {
                        create_sql += "insert into " + QuoteName(tbnames[i].ToString()) + "(";
                        string column = "";
                        string value = "";
                        for (k = 0; k < colname.Length; k++)
                        {
                            column += colname[k].ToString() + ",";
                            // Values are looked up by column name and kept as in the single-row
                            // insert: single quotes doubled, nulls left null.
                            object cv = dt.Rows[j][colname[k].ToString()];
                            if (cv == DBNull.Value)
                                value += "null,";
                            else
                                value += "'" + cv.ToString().Replace("'", "''") + "',";
                        }
                        column = column.Remove(column.Length - 1);
                        value = value.Remove(value.Length - 1);
                        create_sql += column + ") values(" + value + ");";


                    }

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
            string retMessage = "OK";
            // Access runs one statement a command, so the script is split on the semicolons that
            // stand outside quotes and run statement by statement. Returns OK, or the first error
            // message from Operate.
            bool quoted = false;
            for (int i = 0, start = 0; i <= sql.Length && retMessage == "OK"; i++)
            {
                if (i < sql.Length && sql[i] == '\'')
                    quoted = !quoted;
                else if (i == sql.Length || (sql[i] == ';' && !quoted))
                {
                    if (sql.Substring(start, i - start).Trim() != "")
                        retMessage = Operate(CommandType.Text, sql.Substring(start, i - start), null);
                    start = i + 1;
                }
            }

            return retMessage;
        }
        /// <summary>
        /// Executes a command that returns no rows. Failures are not thrown: the exception message
        /// is returned instead of OK, so callers must compare the result with OK.
        /// </summary>
        public string Operate(CommandType cmdType, string cmdText, OleDbTransaction trans, params OleDbParameter[] cmdParms)
        {
            try
            {
                OleDbCommand cmd = new OleDbCommand();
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
        /// Returns the first column of the first row as text. Any failure is caught and turned into
        /// a null return. This includes a query that yields no row, where ExecuteScalar gives null
        /// and ToString throws.
        /// </summary>
        public string Select(CommandType cmdType, string cmdText, OleDbTransaction trans, params OleDbParameter[] cmdParms)
        {
            try
            {
                OleDbCommand cmd = new OleDbCommand();
                PrepareCommand(cmd, conn, trans, cmdType, cmdText, cmdParms);
                return cmd.ExecuteScalar().ToString();

            }
            catch (Exception)
            {
                return null;

            }
            finally
            {
                conn.Close();
            }
        }
        /// <summary>
        /// Fills a new DataSet from a select command and returns it. The result table is named
        /// killwen, and callers read it as Tables[0]. Because the connection is opened first, Fill
        /// leaves it open, so the finally block closes it.
        /// </summary>
        public DataSet ds(CommandType cmdType, string cmdText, OleDbTransaction trans, params OleDbParameter[] cmdParms)
        {
            try
            {
                if (conn.State != System.Data.ConnectionState.Open)
                    conn.Open();

                OleDbDataAdapter adapter = new OleDbDataAdapter(cmdText, conn);
                adapter.SelectCommand.CommandType = cmdType;  //执行命令的类型

                if (trans != null)
                    adapter.SelectCommand.Transaction = trans;

                if (cmdParms != null)
                {
                    // Parameters are added in array order, which is the order OleDb binds them to
                    // ? placeholders.
                    foreach (OleDbParameter parm in cmdParms)//禁止SQL注入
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
        /// Wraps a name in square brackets and doubles any closing bracket inside it, so a]b
        /// becomes [a]]b]. A null name becomes [].
        /// </summary>
        private static string QuoteName(string name)
        {
            return "[" + (name ?? "").Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Opens the shared connection if needed and never closes it; each caller closes it in its
        /// own finally block.
        /// </summary>
        private void PrepareCommand(OleDbCommand cmd, OleDbConnection conn, OleDbTransaction trans, CommandType cmdType, string cmdText, OleDbParameter[] cmdParms)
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
                foreach (OleDbParameter parm in cmdParms)
                    cmd.Parameters.Add(parm);
            }
        }
    }
}
