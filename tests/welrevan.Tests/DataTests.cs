/*
 * Runs the database tools pages and the linkData class against the test SQL Server database. Each
 * test first calls Site.Db, which creates the tables through the installer when the database is
 * empty. The tests then write rows through Operate and read them back through Site.Value or the
 * page answers. The backup test checks that a script from bkDataBase rebuilds every table with the
 * same row counts, ids and values. The last tests fix how Operate treats an empty string in an int
 * column and a batch that has a failing statement.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Xunit;

namespace welrevan.Tests
{
    /// <summary>
    /// 数据库工具页和 welrevan.Data 经 SQL Server 替身的调用
    /// </summary>
    public class DataTests
    {
        /// <summary>
        /// The pages take the bare connection string, so callers strip the eight characters of the
        /// leading "connstr=" with Substring(8).
        /// </summary>
        const string conn = "connstr=server=127.0.0.1,14330;database=taldafen_test;user id=sa;password=sa;";

        [Fact]
        public void BackupGetTablesCountsRowsAndDeletesFile()
        {
            var ld = Site.Db();
            ld.Operate(CommandType.Text, "insert into [place](title) values('backup')", null);
            string places = Site.Value("select count(0) from [place]");
            // The gettables answer has three '|'-separated parts: a status with the table count,
            // the comma-separated table names, and the row counts in the same order. The index of
            // "place" in the names therefore picks its count in the third part.
            string[] parts = Site.Post("/indexaspx/backup.aspx", "optype", "gettables", "connstr", conn.Substring(8)).Split('|');
            Assert.Equal("OK共13个表", parts[0]);
            int index = Array.IndexOf(parts[1].Split(','), "place");
            Assert.Equal(places, parts[2].Split(',')[index]);
            // Dropping a table into a backup file is answered with WRONG here, while deltofile
            // below removes a file named by its site-relative path.
            Assert.Equal("WRONG", Site.Post("/indexaspx/backup.aspx", "optype", "drop", "connstr", conn.Substring(8), "table", "place", "tofile", "/bk.sql"));
            // The file is created first, so the check after deltofile shows that the page itself
            // deleted it.
            File.WriteAllText(Site.File("bk.sql"), "x");
            Assert.Equal("OK", Site.Post("/indexaspx/backup.aspx", "optype", "deltofile", "tofile", "/bk.sql"));
            Assert.False(File.Exists(Site.File("bk.sql")));
        }

        [Fact]
        public void DatabasePageListsTablesAndShowsColumns()
        {
            Site.Db();
            string html = Site.Get("/indexaspx/database.aspx");
            Assert.Contains("value=\"news\"", html);
            Assert.Contains("server=127.0.0.1,14330", html);
            // PostBack resends the page's hidden fields with the field "news" set to "news". The
            // answer lists each column of that table as NAME:value lines joined by <br/>.
            string columns = Site.PostBack("/indexaspx/database.aspx", html, "news", "news");
            Assert.Contains("COLUMN_NAME:nsort_id<br/>", columns);
            Assert.Contains("DATA_TYPE:nvarchar<br/>CHARACTER_MAXIMUM_LENGTH:100", columns);
            Assert.Contains("IS_NULLABLE:NO", columns);
        }

        [Fact]
        public void BackupScriptRebuildsTablesAndRows()
        {
            var ld = Site.Db();
            ld.Operate(CommandType.Text, "insert into [countinfo](sort_id,host,ip) values(7,'it''s','1.2.3.4')", null);
            //id 有空缺;另一张表没有 id 列,有浮点和小数列,值带换行、首尾空格和 null
            ld.Operate(CommandType.Text, "insert into [countinfo](sort_id) values(8);delete from [countinfo] where sort_id=8;insert into [countinfo](sort_id) values(9)", null);
            Assert.Equal("OK", ld.Operate(CommandType.Text, "create table [noid](note nvarchar(50),f float,d decimal(10,2))insert into [noid] values(' a''b\r\nc ',1.5,null)", null));
            try
            {
                string[] tables = ld.getTables();
                // Row counts are taken per table in getTables order, so they can be compared
                // element by element after the restore.
                string[] before = tables.Select(t => ld.Select(CommandType.Text, "select count(0) from [" + t + "]", null)).ToArray();
                string ids = string.Join(",", ld.ds(CommandType.Text, "select id from [countinfo] order by id", null).Tables[0].Rows.Cast<DataRow>().Select(r => r[0]));
                // The script begins with drop statements, so reDataBase replaces the existing
                // tables instead of adding to them.
                string script = ld.bkDataBase(true);
                Assert.StartsWith("drop table [autocomplete]drop table [common]", script);
                Assert.Equal("OK", ld.reDataBase(script));
                Assert.Equal(before, tables.Select(t => ld.Select(CommandType.Text, "select count(0) from [" + t + "]", null)).ToArray());
                Assert.Equal(ids, string.Join(",", ld.ds(CommandType.Text, "select id from [countinfo] order by id", null).Tables[0].Rows.Cast<DataRow>().Select(r => r[0])));
                DataRow row = ld.ds(CommandType.Text, "select * from [countinfo] where sort_id=7", null).Tables[0].Rows[0];
                Assert.Equal("it's", row["host"]);
                Assert.NotEqual("", row["addtime"].ToString());
                row = ld.ds(CommandType.Text, "select * from [noid]", null).Tables[0].Rows[0];
                // After the restore the float column reads back as the string "1.5". The
                // apostrophe, line break, outer spaces and null come back unchanged.
                Assert.Equal(new object[] { " a'b\r\nc ", "1.5", DBNull.Value }, row.ItemArray);
                // Inserting without an id still succeeds after the restore, and the id column is
                // still int.
                Assert.Equal("OK", ld.Operate(CommandType.Text, "insert into [countinfo](sort_id) values(10)", null));
                Assert.Equal("int", ld.drGetSchema("countinfo").First(r => (string)r["COLUMN_NAME"] == "id")["DATA_TYPE"]);
                // drGetSchema with no table name lists the tables in the same order that getTables
                // returns them.
                Assert.Equal(tables, ld.drGetSchema().Select(r => (string)r["TABLE_NAME"]));
            }
            finally
            {
                // noid is not one of the site's tables, so it is dropped even when an assertion
                // fails, which keeps the table count at 13 for the other tests.
                ld.Operate(CommandType.Text, "drop table [noid]", null);
            }
        }

        [Fact]
        public void EmptyStringIsZeroForIntColumnsOnly()
        {
            var ld = Site.Db();
            // SQL Server converts '' to 0 for the int column ordernum, but keeps it as an empty
            // string for the text column title.
            Assert.Equal("OK", ld.Operate(CommandType.Text, "insert into [place](title,ordernum) values('','')", null));
            Assert.Equal("0", Site.Value("select ordernum from [place] where id=(select max(id) from [place])"));
            Assert.Equal("", Site.Value("select title from [place] where id=(select max(id) from [place])"));
            // The comparison ordernum='' also converts '' to 0, so rows stored as 0 match it.
            Assert.NotEqual("0", Site.Value("select count(0) from [place] where ordernum=''"));
            // The string '1, with a leading apostrophe, cannot be turned into an int, so the
            // insert fails and Operate returns its error text instead of OK.
            Assert.NotEqual("OK", ld.Operate(CommandType.Text, "insert into [place](title,ordernum) values('x','''1')", null));
        }

        [Fact]
        public void BatchRunsEveryStatementAndReturnsTheError()
        {
            var ld = Site.Db();
            // The middle statement names a missing table. The other two statements still run, and
            // the error text comes back as the result.
            string result = ld.Operate(CommandType.Text, "insert into [lang](title) values('batch1')insert into [nosuch](title) values('x')insert into [lang](title) values('batch2')", null);
            Assert.Contains("nosuch", result);
            // Both valid inserts, the one before the failing statement and the one after it, are
            // kept.
            Assert.Equal("2", Site.Value("select count(0) from [lang] where title like 'batch%'"));
        }
    }
}
