/*
 * Builds a SQLite question-store file. The constructor resolves the path, CreateNewStore makes the
 * folder and the tables, and ImportInto copies a DataTable into the file. StoreSchema is the one
 * table layout for every store kind, and SqlDbStore reuses it with SQL Server types, so changing a
 * column here changes both.
 */
using System.Data;
using System.IO;
using Lorririx.API.Common;

namespace Lorririx.NetExam.BLL
{
    /// <summary>
    /// SQLite 题库文件
    /// </summary>
    public class SQLiteStore
    {
        private readonly string file;

        public SQLiteStore(string dbFilePath)
        {
            // Every later call works on this resolved path, not on the raw argument.
            file = DbMapper.LocalPath(dbFilePath);
        }

        //创建题库文件及题库表(文件已在时保留其表，如再次下载同一考试)
        public void CreateNewStore()
        {
            // The folder is made first so the file can be created in a directory that does not
            // exist yet.
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // Each statement is rewritten by plain text replacement, so this relies on every
            // statement starting with the exact lowercase "create table ".
            DbAccess.ForNewFile(file).ExecCommand(System.Array.ConvertAll(StoreSchema("SQLITE"), s => s.Replace("create table ", "create table if not exists ")));
        }

        public int ImportInto(DataTable table)
        {
            return DbAccess.ForFile(file).ImportInto(table);
        }

        //题库表结构(SQLITE、MYSQL、SQLSERVER)
        internal static string[] StoreSchema(string source)
        {
            // Only "MYSQL" and "SQLSERVER" are recognised; any other value, such as "SQLITE", gets
            // "integer primary key" and "text".
            string id = source == "MYSQL" ? "integer auto_increment primary key" : source == "SQLSERVER" ? "int identity primary key" : "integer primary key";
            string text = source == "MYSQL" ? "longtext" : source == "SQLSERVER" ? "nvarchar(max)" : "text";
            string[] sqls = {
                "create table Store_Questions(QuesId {ID}, Descript {TEXT}, Content {TEXT}, Option1 {TEXT}, Option2 {TEXT}, Option3 {TEXT}, Option4 {TEXT},"
                    + " Option5 {TEXT}, Option6 {TEXT}, QuesType varchar(2), KnowRange varchar(40), EasyLevel varchar(2), ImagePath varchar(255), QuesKey {TEXT}, Analytic {TEXT})",
                "create table Store_OprateStep(QuesId integer, OprateCode varchar(50), HasScore integer, Param1 varchar(255), Param2 varchar(255), Param3 varchar(255),"
                    + " Param4 varchar(255), Param5 varchar(255), Param6 varchar(255), Param7 varchar(255), Param8 varchar(255))",
                "create table Store_KownPoint(PointId varchar(40) primary key, PointName varchar(100))",
                "create table Paper_List(PaperId varchar(40) primary key, PaperName varchar(100), ModeId varchar(40), CreateDate varchar(20), FilePath varchar(255))",
                "create table Paper_Questions(PaperId varchar(40), QuesId integer, OrderNo integer, Score real)",
                "create table Rslt_Questions(ExamId varchar(40), Analisys varchar(20), StudentId varchar(30), QuesId integer, Answer {TEXT}, Score real, Result real,"
                    + " ErrTimes integer, primary key(ExamId, Analisys, StudentId, QuesId))"
            };
            // For example, with "SQLSERVER" the key column becomes "QuesId int identity primary
            // key" and every {TEXT} becomes nvarchar(max).
            for (int i = 0; i < sqls.Length; i++)
                sqls[i] = sqls[i].Replace("{ID}", id).Replace("{TEXT}", text);
            return sqls;
        }
    }
}
