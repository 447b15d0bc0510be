/*
 * Creates the question-store tables in an existing database by running the statements that
 * SQLiteStore.StoreSchema returns for MYSQL, over a connection built for dbName.
 */
using Lorririx.API.Common;

namespace Lorririx.NetExam.BLL
{
    /// <summary>
    /// MySQL 题库：与系统库同一服务器上的数据库
    /// </summary>
    public class MySqlDbStore
    {
        private readonly string dbName;

        public MySqlDbStore(string dbName)
        {
            this.dbName = dbName;
        }

        //在已创建的数据库中建立题库表
        public void CreateNewStore()
        {
            new DbAccess("MYSQL", DbMapper.ConnStringOf("MYSQL", dbName)).ExecCommand(SQLiteStore.StoreSchema("MYSQL"));
        }
    }
}
