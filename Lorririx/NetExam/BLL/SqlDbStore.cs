/*
 * Creates the question-store tables in an existing SQL Server database named at construction. It
 * runs SQLiteStore.StoreSchema("SQLSERVER") over a connection string from DbMapper.ConnStringOf.
 */
using Lorririx.API.Common;

namespace Lorririx.NetExam.BLL
{
    /// <summary>
    /// SQL Server 题库：与系统库同一服务器上的数据库
    /// </summary>
    public class SqlDbStore
    {
        private readonly string dbName;

        public SqlDbStore(string dbName)
        {
            this.dbName = dbName;
        }

        //在已创建的数据库中建立题库表
        public void CreateNewStore()
        {
            new DbAccess("SQLSERVER", DbMapper.ConnStringOf("SQLSERVER", dbName)).ExecCommand(SQLiteStore.StoreSchema("SQLSERVER"));
        }
    }
}
