/*
 * Runs queries against one question store held by a remote exam service. The store id fixed at
 * construction is sent with every DbHandler.Query call, along with the caller's server address,
 * port, SQL texts and table names.
 */
using System;
using System.Data;
using Lorririx.API.Common;

namespace Lorririx.NetExam.BLL
{
    /// <summary>
    /// 经远程考试服务(EXEQUERY，MessageBody.StoreId)查询其上的一个题库
    /// </summary>
    public class QuestionStoreDacRemote
    {
        private string storeId;

        public QuestionStoreDacRemote(string storeId)
        {
            this.storeId = storeId;
        }

        public DataSet ExecuteQuery(string serverIP, int port, string[] sqls, string[] tableNames)
        {
            return DbHandler.Query(serverIP, port, storeId, sqls, tableNames);
        }
    }
}
