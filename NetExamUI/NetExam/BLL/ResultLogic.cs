/*
 * Sends requests to remote services: JudgePaper and UploadResult each send one named command
 * through SocketClient and return its reply string unchanged, and ReadExamInfo runs one query
 * through DbHandler against a host and port the caller gives.
 */
using System.Collections.Generic;
using System.Data;
using Lorririx.API.Common;

namespace Lorririx.NetExam.BLL
{
    /// <summary>
    /// 阅卷及与考试中心交换考试、成绩
    /// </summary>
    public class ResultLogic
    {
        //paperFiles 相对 ExamPage\<examId>\，如 "<sid>\Paper_<sid>.epp"
        public static string JudgePaper(string examId, List<string> paperFiles)
        {
            // The exam id travels in StoreId and the relative paper paths in SqlStringCollection;
            // an empty list sends an empty array.
            MessageBody body = new MessageBody();
            body.StoreId = examId;
            body.SqlStringCollection = paperFiles.ToArray();
            return SocketClient.CallRemoteService("JUDGEPAPER", body);
        }

        //考试中心发布的考试
        public static DataSet ReadExamInfo(string centreIP, int port)
        {
            return DbHandler.ExecuteQuery(centreIP, port,
                new string[] { "select ExamId,ExamName,StartDate,EndDate from Exam_List" },
                new string[] { "Exam_List" });
        }

        //由考试服务把该考试的成绩上传到考试中心
        public static string UploadResult(string centreIP, string examId)
        {
            // The whole request is one string: "UPRESULT:", then centreIP and examId, joined by
            // colons.
            return SocketClient.CallRemoteService("UPRESULT:" + centreIP + ":" + examId);
        }
    }
}
