/*
 * Server-side access to the system database, split into a static facade, DbMapper, and a
 * per-database worker, DbAccess. DbMapper picks the provider from SysEnv.DataSourse and
 * SysEnv.ConnString on every call and creates the SQLite file or the MySQL tables from scripts on
 * first use. It then forwards each call to a fresh DbAccess. DbAccess opens a new connection for
 * each operation, rewrites bracketed names for MySQL, runs batches and imports inside a
 * transaction, and clears pools when the database file must be replaced. The only shared state is
 * the sync lock and the last checked MySQL connection string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;
using MySqlConnector;

namespace Lorririx.API.Common
{
    /// <summary>
    /// 系统数据库的进程内访问(服务端)。数据源由 SysEnv.DataSourse 与 SysEnv.ConnString 决定：
    /// MYSQL(系统表不存在时由 data\NetExam.mysql.sql 创建)、SQLSERVER，其余均按 SQLITE 处理(连接串为空时使用 data\NetExam.db，不存在则由 data\NetExam.sql 创建)。
    /// 每次调用使用独立的连接，可供多个线程同时使用。
    /// </summary>
    public static class DbMapper
    {
        /// <summary>
        /// Serialises creation of the SQLite file and the MySQL table check, so concurrent first
        /// calls never run a setup script twice.
        /// </summary>
        private static readonly object sync = new object();

        internal static string Source
        {
            get
            {
                // Unknown or null values fall back to SQLITE: "sqlite3" and null both give SQLITE,
                // while "mysql" gives MYSQL.
                string s = (SysEnv.DataSourse ?? "").ToUpper();
                return s == "MYSQL" || s == "SQLSERVER" ? s : "SQLITE";
            }
        }

        //同一服务器上另一个数据库(题库)的连接串
        internal static string ConnStringOf(string source, string dbName)
        {
            // The system connection string is parsed with the provider's builder and only the
            // Database key is replaced, so the server, credentials and other options are kept.
            DbConnectionStringBuilder b = DbAccess.Factory(source).CreateConnectionStringBuilder();
            b.ConnectionString = SysEnv.ConnString;
            b["Database"] = dbName;
            return b.ConnectionString;
        }

        //代码中的路径用 '\' 分隔，交给本机SQLite库前换成本机分隔符
        internal static string LocalPath(string path)
        {
            // On Windows the path is returned unchanged; elsewhere "app\data\x.db" becomes
            // "app/data/x.db".
            return path == null || Path.DirectorySeparatorChar == '\\' ? path : path.Replace('\\', Path.DirectorySeparatorChar);
        }

        private static DbAccess Db
        {
            get
            {
                // The source is evaluated on every access, so a data source changed through
                // ConfigHelper applies to the next query.
                if (Source == "MYSQL")
                    return MySqlDb;
                // SQL Server, or SQLite with an explicit connection string, is used exactly as
                // configured, with no setup step.
                if (Source != "SQLITE" || !string.IsNullOrEmpty(SysEnv.ConnString))
                    return new DbAccess(Source, SysEnv.ConnString);
                string file = LocalPath(SysEnv.AppPath + "\\data\\NetExam.db");
                lock (sync)
                {
                    // The existence check and the creation share the lock, so only one thread runs
                    // the script; the others then open the finished file.
                    if (!File.Exists(file)) CreateDatabase(file);
                }
                // ForFile sets FailIfMissing, so a file that disappears after the check makes the
                // open fail instead of silently creating an empty database.
                return DbAccess.ForFile(file);
            }
        }

        //MYSQL：连接串所指的数据库中没有系统表时，由 data\NetExam.mysql.sql 创建
        private static string mySqlChecked;

        private static DbAccess MySqlDb
        {
            get
            {
                string conn = SysEnv.ConnString;
                DbAccess db = new DbAccess("MYSQL", conn);
                lock (sync)
                {
                    // The probe runs only when the connection string differs from the last one
                    // checked. The whole script is sent as one command in one transaction. If the
                    // script throws, mySqlChecked is not updated, so the next call checks again.
                    if (mySqlChecked != conn && db.ExecuteScalar("show tables like 'Sys_User'", null) == null)
                        db.ExecCommand(new string[] { File.ReadAllText(LocalPath(SysEnv.AppPath + "\\data\\NetExam.mysql.sql")) });
                    mySqlChecked = conn;
                }
                return db;
            }
        }

        /// <summary>
        /// ForNewFile omits FailIfMissing, so opening the connection creates the file, and the
        /// script then runs as one command in one transaction.
        /// </summary>
        private static void CreateDatabase(string file)
        {
            string script = File.ReadAllText(LocalPath(SysEnv.AppPath + "\\data\\NetExam.sql"));
            try
            {
                DbAccess.ForNewFile(file).ExecCommand(new string[] { script });
            }
            catch
            {
                // Pools are cleared and finalizers run first so the half-built file is no longer
                // held open and can be deleted. After the rethrow, the next call finds no file and
                // tries again.
                DbAccess.Release("SQLITE");
                File.Delete(file);
                throw;
            }
        }

        public static DataSet ExecuteQuery(string sql, string tableName)
        {
            return Db.ExecuteQuery(new string[] { sql }, new string[] { tableName }, null);
        }

        public static DataSet ExecuteQuery(string[] sqls, string[] tableNames)
        {
            return Db.ExecuteQuery(sqls, tableNames, null);
        }

        public static DataSet ExecuteQuery(string[] sqls, string[] tableNames, SerialParameter[] p)
        {
            return Db.ExecuteQuery(sqls, tableNames, p);
        }

        public static object ExecuteScalar(string sql)
        {
            return Db.ExecuteScalar(sql, null);
        }

        public static object ExecuteScalar(string sql, SerialParameter[] p)
        {
            return Db.ExecuteScalar(sql, p);
        }

        public static int ExecCommand(string sql)
        {
            return Db.ExecCommand(sql, null);
        }

        public static int ExecCommand(string[] sqls)
        {
            return Db.ExecCommand(sqls);
        }

        public static int ExecCommand(string sql, SerialParameter[] p)
        {
            return Db.ExecCommand(sql, p);
        }

        //返回打开的读取器，由调用者关闭(关闭读取器即关闭连接)
        public static IDataReader ExecReader(string sql, SerialParameter[] p)
        {
            return Db.ExecReader(sql, p);
        }

        //来自其他站点的行不带目标表的行号，由目标表自行编号
        public static int ImportInto(DataTable table)
        {
            return Db.ImportInto(table, true);
        }

        //释放连接池与文件锁，以便替换数据库文件
        public static void Close()
        {
            // Only the pools of the current provider are cleared. A reader still held by a caller
            // lets go of the file only when it is finalized.
            DbAccess.Release(Source);
        }
    }

    /// <summary>
    /// 一个数据库(系统库或题库)的访问，DbMapper 与 QuestionStoreDac 共用
    /// </summary>
    internal class DbAccess
    {
        /// <summary>
        /// Factory and Release treat any value other than MYSQL and SQLSERVER as SQLite.
        /// </summary>
        private readonly string source;
        private readonly string connString;

        internal DbAccess(string source, string connString)
        {
            this.source = source;
            this.connString = connString;
        }

        internal static DbAccess ForFile(string file)
        {
            return new DbAccess("SQLITE", "Data Source=" + file + ";FailIfMissing=True");
        }

        internal static DbAccess ForNewFile(string file)
        {
            return new DbAccess("SQLITE", "Data Source=" + file);
        }

        internal static DbProviderFactory Factory(string source)
        {
            // Any other source maps to SQLite, which matches the fallback in DbMapper.Source.
            if (source == "MYSQL") return MySqlConnectorFactory.Instance;
            if (source == "SQLSERVER") return SqlClientFactory.Instance;
            return new SqliteFactory();
        }

        internal static void Release(string source)
        {
            if (source == "MYSQL") MySqlConnection.ClearAllPools();
            else if (source == "SQLSERVER") SqlConnection.ClearAllPools();
            else SqliteConnection.ClearAllPools();
            //未关闭的读取器/连接在终结时释放文件
            GC.Collect();
            // Waiting for pending finalizers lets abandoned connections and readers close their
            // file handles before the caller touches the file.
            GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// The caller owns the returned open connection and must dispose of it.
        /// </summary>
        private DbConnection Open()
        {
            DbConnection conn = Factory(source).CreateConnection();
            conn.ConnectionString = connString;
            conn.Open();
            return conn;
        }

        //每条命令都新建参数对象，同一 SerialParameter[] 可用于多条命令；MYSQL 中方括号括起的名称改用反引号(字符串与反引号名称不变)
        private DbCommand Command(DbConnection conn, string sql, SerialParameter[] ps)
        {
            DbCommand cmd = conn.CreateCommand();
            // Group 1 matches single-quoted, double-quoted and backtick-quoted text, which is kept
            // unchanged; only a bare [name] is rewritten. For example, select [Name] from
            // [Sys_User] where Note='[x]' becomes select `Name` from `Sys_User` where Note='[x]'.
            cmd.CommandText = source != "MYSQL" ? sql : Regex.Replace(sql, @"('(?:[^'\\]|\\.|'')*'|""(?:[^""\\]|\\.|"""")*""|`(?:[^`]|``)*`)|\[([^\]]*)\]",
                m => m.Groups[1].Success ? m.Value : "`" + m.Groups[2].Value + "`");
            if (ps != null)
            {
                foreach (SerialParameter p in ps)
                {
                    DbParameter dp = cmd.CreateParameter();
                    dp.ParameterName = p.Name;
                    // A null Value would leave the parameter unsupplied, so null is sent as
                    // DBNull.
                    dp.Value = p.Value ?? DBNull.Value;
                    cmd.Parameters.Add(dp);
                }
            }
            return cmd;
        }

        private string Quote(string name)
        {
            // The closing delimiter is doubled inside the name, so a]b becomes [a]]b] and a`b
            // becomes `a``b`.
            return source == "MYSQL" ? "`" + name.Replace("`", "``") + "`" : "[" + name.Replace("]", "]]") + "]";
        }

        internal DataSet ExecuteQuery(string[] sqls, string[] tableNames, SerialParameter[] ps)
        {
            DataSet ds = new DataSet();
            using (DbConnection conn = Open())
            {
                DbDataAdapter da = Factory(source).CreateDataAdapter();
                // Each statement fills its own table in the same DataSet over one connection.
                // tableNames needs at least as many entries as sqls, and every statement receives
                // the same parameters.
                for (int i = 0; i < sqls.Length; i++)
                {
                    da.SelectCommand = Command(conn, sqls[i], ps);
                    da.Fill(ds, tableNames[i]);
                }
            }
            return ds;
        }

        //没有结果行时返回 null
        internal object ExecuteScalar(string sql, SerialParameter[] ps)
        {
            using (DbConnection conn = Open())
            {
                return Command(conn, sql, ps).ExecuteScalar();
            }
        }

        //DDL(如 create database)成功时不返回 -1
        internal int ExecCommand(string sql, SerialParameter[] ps)
        {
            using (DbConnection conn = Open())
            {
                return Math.Max(0, Command(conn, sql, ps).ExecuteNonQuery());
            }
        }

        //批量执行(一个事务)，返回影响行数之和
        internal int ExecCommand(string[] sqls)
        {
            int rows = 0;
            using (DbConnection conn = Open())
            using (DbTransaction tran = conn.BeginTransaction())
            {
                foreach (string sql in sqls)
                {
                    DbCommand cmd = Command(conn, sql, null);
                    cmd.Transaction = tran;
                    // Negative counts from DDL are clamped to 0 so they do not lower the total. If
                    // any statement throws, the transaction is disposed without a commit and the
                    // whole batch rolls back.
                    rows += Math.Max(0, cmd.ExecuteNonQuery());
                }
                tran.Commit();
            }
            return rows;
        }

        internal IDataReader ExecReader(string sql, SerialParameter[] ps)
        {
            DbConnection conn = Open();
            try
            {
                // CloseConnection ties the connection's lifetime to the reader. If ExecuteReader
                // fails there is no reader to own the connection, so it is closed here.
                return Command(conn, sql, ps).ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch
            {
                conn.Close();
                throw;
            }
        }

        //把 table 的行插入或替换到同名表中(只取目标表有的列；renumber 时不取目标表的行号列)，
        //table 有主键时先删除目标表中主键值相同的行，返回导入行数
        internal int ImportInto(DataTable table, bool renumber = false)
        {
            int count = 0;
            using (DbConnection conn = Open())
            {
                List<DataColumn> cols = new List<DataColumn>();
                // where 1=0 returns no rows but still exposes the target table's columns and
                // schema, which decide what is imported.
                using (IDataReader r = Command(conn, "select * from " + Quote(table.TableName) + " where 1=0", null).ExecuteReader())
                {
                    DataTable schema = r.GetSchemaTable();
                    // Columns are matched by name, and source columns the target lacks are
                    // dropped. With renumber, the target's row-id column is left out so the target
                    // numbers the rows itself.
                    for (int i = 0; i < r.FieldCount; i++)
                        if (table.Columns.Contains(r.GetName(i)) && !(renumber && IsRowId(schema, schema.Rows[i])))
                            cols.Add(table.Columns[r.GetName(i)]);
                }
                // Parameters are named after the source column's ordinal. SQL Server inserts,
                // while the other providers use replace so that a row whose key already exists is
                // overwritten.
                string sql = string.Format("{0} into {1}({2}) values({3})", source == "SQLSERVER" ? "insert" : "replace", Quote(table.TableName),
                    string.Join(",", cols.ConvertAll(c => Quote(c.ColumnName))), string.Join(",", cols.ConvertAll(c => "@p" + c.Ordinal)));
                // Example: for Sys_User with primary key Id (ordinal 0) and Name (ordinal 1) on
                // SQLite, the final text is delete from [Sys_User] where [Id]=@p0; replace into
                // [Sys_User]([Id],[Name]) values(@p0,@p1).
                string key = string.Join(" and ", Array.ConvertAll(table.PrimaryKey, c => Quote(c.ColumnName) + "=@p" + c.Ordinal));
                // SQL Server has no replace, so a keyed table gets update ... if @@ROWCOUNT = 0
                // insert, an upsert in one command. Elsewhere, the row with the same key is
                // deleted before the replace.
                if (source == "SQLSERVER" && table.PrimaryKey.Length > 0)
                {
                    sql = string.Format("update {0} set {1} where {2} if @@ROWCOUNT = 0 ", Quote(table.TableName),
                        string.Join(",", cols.ConvertAll(c => Quote(c.ColumnName) + "=@p" + c.Ordinal)), key) + sql;
                }
                else if (table.PrimaryKey.Length > 0)
                    sql = string.Format("delete from {0} where {1}; ", Quote(table.TableName), key) + sql;
                using (DbTransaction tran = conn.BeginTransaction())
                {
                    foreach (DataRow row in table.Rows)
                    {
                        // Deleted rows are skipped, because reading their current values would
                        // throw.
                        if (row.RowState == DataRowState.Deleted) continue;
                        // The parameters are rebuilt for each row from that row's current values.
                        DbCommand cmd = Command(conn, sql, cols.ConvertAll(c => new SerialParameter("@p" + c.Ordinal, row[c])).ToArray());
                        cmd.Transaction = tran;
                        cmd.ExecuteNonQuery();
                        count++;
                    }
                    tran.Commit();
                }
            }
            return count;
        }

        //自增列，或 SQLITE 中作为唯一主键的 integer 列(行号)
        private bool IsRowId(DataTable schema, DataRow col)
        {
            // Auto-increment columns always count as row ids. For SQLite, a lone INTEGER primary
            // key also counts; with a composite key (A,B) two IsKey rows exist, so neither column
            // does.
            return true.Equals(col["IsAutoIncrement"]) || source == "SQLITE" && true.Equals(col["IsKey"]) && schema.Select("IsKey = true").Length == 1
                && col["DataTypeName"].ToString().ToUpper() == "INTEGER";
        }
    }
}
