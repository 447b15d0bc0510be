/*
 * Opens one question store and passes queries and commands to a DbAccess built for it, with extra
 * helpers for importing and for random selection. The constructor chooses the backend. An existing
 * local file is opened directly as SQLITE; otherwise the id is looked up in Store_List, and its
 * FileName names either a data file or a database for the system's configured source. All random
 * choices share one Random under a lock, and Close releases the store through DbAccess.Release for
 * its source.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Lorririx.API.Common;

namespace Lorririx.NetExam.BLL
{
    /// <summary>
    /// 一个题库数据库的访问。SQLITE 题库为 data 目录下的文件，MYSQL/SQLSERVER 题库为同一服务器上的数据库，
    /// 名称取自 Store_List.FileName
    /// </summary>
    public class QuestionStoreDac
    {
        /// <summary>
        /// One Random is shared across instances and locked on each use, because Random is not
        /// thread-safe.
        /// </summary>
        private static readonly Random rnd = new Random();
        private readonly DbAccess db;
        private readonly string source;

        //参数为题库编号，或题库文件(如备份文件)的完整路径
        public QuestionStoreDac(string storeIdOrFile)
        {
            string file = DbMapper.LocalPath(storeIdOrFile);
            // A path that exists as a file wins over the id lookup, so a backup file can be opened
            // directly.
            if (File.Exists(file))
            {
                source = "SQLITE";
                db = DbAccess.ForFile(file);
                return;
            }
            object fileName = DbMapper.ExecuteScalar("select FileName from Store_List where StoreId = @StoreId",
                new SerialParameter[] { new SerialParameter("@StoreId", storeIdOrFile) });
            // When Store_List has no row for the id, an exception is thrown instead of opening
            // some other store.
            if (fileName == null)
                throw new Exception("题库不存在:" + storeIdOrFile);
            // The store uses the same source type as the system database.
            source = DbMapper.Source;
            if (source == "SQLITE")
                db = DbAccess.ForFile(DbMapper.LocalPath(DataBaseHandler.getDbFullFileName(fileName.ToString().Trim())));
            else
                db = new DbAccess(source, DbMapper.ConnStringOf(source, fileName.ToString().Trim()));
        }

        public DataSet ExecuteQuery(string sql, string tableName)
        {
            return db.ExecuteQuery(new string[] { sql }, new string[] { tableName }, null);
        }

        public DataSet ExecuteQuery(string[] sqls, string[] tableNames)
        {
            return db.ExecuteQuery(sqls, tableNames, null);
        }

        public DataSet ExecuteQuery(string[] sqls, string[] tableNames, SerialParameter[] p)
        {
            return db.ExecuteQuery(sqls, tableNames, p);
        }

        public object ExecuteScalar(string sql)
        {
            return db.ExecuteScalar(sql, null);
        }

        public object ExecuteScalar(string sql, SerialParameter[] p)
        {
            return db.ExecuteScalar(sql, p);
        }

        public int ExecCommand(string[] sqls)
        {
            return db.ExecCommand(sqls);
        }

        public int ExecCommand(string sql, SerialParameter[] p)
        {
            return db.ExecCommand(sql, p);
        }

        public int ImportInto(DataTable table)
        {
            return db.ImportInto(table);
        }

        //合并导入试题(Store_Questions，及其 Store_OprateStep)：QuesId 接在本题库最大编号之后重新编号；
        //target 不为空时作为导入试题的知识点(KnowRange)。返回导入的试题数
        public int ImportQuestions(DataSet ds, string target)
        {
            // For example, if the current maximum is 40, three imported questions become 41, 42
            // and 43.
            int maxId = Func.ConvertToInt32(Convert.ToString(ExecuteScalar("select max(QuesId) from Store_Questions")));
            Dictionary<string, int> ids = new Dictionary<string, int>();
            // Working on a copy leaves the caller's DataSet unchanged.
            DataTable ques = ds.Tables["Store_Questions"].Copy();
            foreach (DataRow r in ques.Rows)
            {
                // ids maps each old QuesId to its new value, so the operation steps can follow
                // their question.
                ids[r["QuesId"].ToString()] = ++maxId;
                r["QuesId"] = maxId;
                if (!string.IsNullOrEmpty(target)) r["KnowRange"] = target;
            }
            int count = db.ImportInto(ques);
            if (ds.Tables.Contains("Store_OprateStep"))
            {
                DataTable steps = ds.Tables["Store_OprateStep"].Copy();
                foreach (DataRow r in steps.Rows)
                    r["QuesId"] = ids[r["QuesId"].ToString()];
                db.ImportInto(steps);
            }
            // Only the number of questions is returned; step rows are not counted.
            return count;
        }

        //随机抽取 count 道题型为 quesType(为空则不限题型)的试题
        public DataSet getRndSubjects(int count, string quesType)
        {
            DataSet ds = string.IsNullOrEmpty(quesType)
                ? ExecuteQuery("select * from Store_Questions", "Store_Questions")
                : db.ExecuteQuery(new string[] { "select * from Store_Questions where QuesType = @QuesType" }, new string[] { "Store_Questions" },
                    new SerialParameter[] { new SerialParameter("@QuesType", quesType) });
            DataRowCollection rows = ds.Tables[0].Rows;
            lock (rnd)
            {
                while (rows.Count > Math.Max(count, 0)) rows.RemoveAt(rnd.Next(rows.Count));
            }
            return ds;
        }

        //随机取一份试卷模板 modeId 的试卷编号，没有时返回空串
        public string getRandomPaperId(string modeId)
        {
            DataRowCollection rows = db.ExecuteQuery(new string[] { "select PaperId from Paper_List where ModeId = @ModeId" }, new string[] { "Paper_List" },
                new SerialParameter[] { new SerialParameter("@ModeId", modeId) }).Tables[0].Rows;
            if (rows.Count == 0) return "";
            lock (rnd)
            {
                // Each of the template's papers has an equal chance of being picked.
                return rows[rnd.Next(rows.Count)]["PaperId"].ToString();
            }
        }

        //释放题库文件锁
        public void Close()
        {
            // Release is called with the source type, not with this instance's file or connection.
            DbAccess.Release(source);
        }
    }
}
