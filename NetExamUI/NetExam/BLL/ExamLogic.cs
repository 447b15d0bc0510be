/*
 * Reads and changes exam definitions through DbHandler. It lists paper modes and exams, opens or
 * closes an exam, deletes one with its exam times and student assignments, and saves new or edited
 * exams. It also exports an exam with its mode to an XML data package and asks the exam service to
 * download an exam. No state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorririx.API.Common;
using Lorririx.NetExam.Common;

namespace Lorririx.NetExam.BLL
{
    /// <summary>
    /// 考试定义
    /// </summary>
    public static class ExamLogic
    {
        /// <summary>
        /// 读取试卷模式
        /// </summary>
        public static DataSet ReadPaperModeInfo()
        {
            return DbHandler.ExecuteQuery("select ModeId,ModeName,StoreId from Mode_List order by ModeId", "Mode_List");
        }

        /// <summary>
        /// 读取考试列表
        /// </summary>
        public static DataSet ReadExamInfo()
        {
            return DbHandler.ExecuteQuery("select ExamId,ExamName,StartDate,EndDate,TimeSpan,TotalScore,State from Exam_List order by ExamId", "Exam_List");
        }

        /// <summary>
        /// 开启（"1"）或关闭（"0"）考试
        /// </summary>
        public static void UpdateExamState(string examId, string state)
        {
            DbHandler.ExecCommand("update Exam_List set State=@State where ExamId=@ExamId",
                new SerialParameter[] { new SerialParameter("@State", state), new SerialParameter("@ExamId", examId) });
        }

        /// <summary>
        /// 删除考试及其考次、考生安排
        /// </summary>
        public static void DelExamInfo(string examId)
        {
            // One parameter array serves all three commands, and the exam row is removed last,
            // after its student assignments and exam times.
            SerialParameter[] p = { new SerialParameter("@ExamId", examId) };
            DbHandler.ExecCommand("delete from Stdnt_ExamInfo where ExamId=@ExamId", p);
            DbHandler.ExecCommand("delete from Exam_Time where ExamId=@ExamId", p);
            DbHandler.ExecCommand("delete from Exam_List where ExamId=@ExamId", p);
        }

        /// <summary>
        /// 将考试、试卷模式、模式参数和考次导出为一个数据包（DataSet XML）
        /// </summary>
        public static void ExportExam(string examId, string fileName)
        {
            // 查询指令不带参数，按考试筛选在本地进行
            DataSet ds = DbHandler.ExecuteQuery(
                new string[] { "select * from Exam_List", "select * from Mode_List", "select * from Mode_Param", "select * from Exam_Time" },
                new string[] { "Exam_List", "Mode_List", "Mode_Param", "Exam_Time" });
            // Deleted rows stay in the DataSet marked Deleted. Select() returns only rows that are
            // not deleted, so the next lines see just the chosen exam.
            KeepRows(ds.Tables["Exam_List"], "ExamId", examId);
            if (ds.Tables["Exam_List"].Select().Length == 0)
                throw new Exception("考试不存在。");
            // The mode comes from the exam's own row, so Mode_List and Mode_Param are cut down to
            // that one mode.
            string modeId = ds.Tables["Exam_List"].Select()[0]["ModeId"].ToString();
            KeepRows(ds.Tables["Mode_List"], "ModeId", modeId);
            KeepRows(ds.Tables["Mode_Param"], "ModeId", modeId);
            KeepRows(ds.Tables["Exam_Time"], "ExamId", examId);
            // AcceptChanges drops the deleted rows, so the XML holds only this exam, its mode, its
            // mode parameters and its exam times, plus the schema so column types survive a
            // reload.
            ds.AcceptChanges();
            ds.WriteXml(fileName, XmlWriteMode.WriteSchema);
        }

        private static void KeepRows(DataTable table, string column, string value)
        {
            // Select() returns a separate array, so deleting rows during the loop does not disturb
            // it, and values are compared in string form.
            foreach (DataRow r in table.Select())
                if (r[column].ToString() != value) r.Delete();
        }

        /// <summary>
        /// 读取一个考试，不存在时返回 null
        /// </summary>
        public static ExamEntity getExamInfoById(string examId)
        {
            // All exams are loaded and matched here by an exact, case-sensitive comparison of
            // ExamId.
            DataSet ds = DbHandler.ExecuteQuery("select * from Exam_List", "Exam_List");
            foreach (DataRow r in ds.Tables[0].Rows)
            {
                if (r["ExamId"].ToString() != examId) continue;
                return new ExamEntity
                {
                    ExamId = examId,
                    ExamName = r["ExamName"].ToString(),
                    StartDate = r["StartDate"].ToString(),
                    EndDate = r["EndDate"].ToString(),
                    TimeSpan = r["TimeSpan"].ToString(),
                    TotalScore = r["TotalScore"].ToString(),
                    PassScore = r["PassScore"].ToString(),
                    ModeId = r["ModeId"].ToString(),
                    State = r["State"].ToString(),
                    Option = r["Option"].ToString(),
                    Master = r["Master"].ToString()
                };
            }
            return null;
        }

        /// <summary>
        /// 保存考试：ExamId 为空时以新编号新建（Master 为当前用户），否则修改（Master 不变）
        /// </summary>
        public static int SaveExamInfo(ExamEntity ee)
        {
            // These nine parameters are shared by the insert and the update, and each branch adds
            // @ExamId afterwards.
            List<SerialParameter> p = new List<SerialParameter> {
                new SerialParameter("@ExamName", ee.ExamName),
                new SerialParameter("@StartDate", ee.StartDate),
                new SerialParameter("@EndDate", ee.EndDate),
                new SerialParameter("@TimeSpan", ee.TimeSpan),
                new SerialParameter("@TotalScore", ee.TotalScore),
                new SerialParameter("@PassScore", ee.PassScore),
                new SerialParameter("@ModeId", ee.ModeId),
                new SerialParameter("@State", ee.State),
                new SerialParameter("@Option", ee.Option) };
            // 考试的题库取自所选试卷模式
            if (string.IsNullOrEmpty(ee.ExamId))
            {
                // A new exam gets a fresh id from Func.ShortGuid and the current user as Master;
                // the update branch never writes Master.
                p.Add(new SerialParameter("@ExamId", Func.ShortGuid()));
                p.Add(new SerialParameter("@Master", SysEnv.UserId));
                // Option is bracketed because OPTION is a reserved word in SQL Server; StoreId is
                // filled by a subquery in both branches.
                return DbHandler.ExecCommand("insert into Exam_List(ExamId,ExamName,StartDate,EndDate,TimeSpan,TotalScore,PassScore,ModeId,StoreId,State,[Option],Master) "
                    + "values(@ExamId,@ExamName,@StartDate,@EndDate,@TimeSpan,@TotalScore,@PassScore,@ModeId,(select StoreId from Mode_List where ModeId=@ModeId),@State,@Option,@Master)", p.ToArray());
            }
            p.Add(new SerialParameter("@ExamId", ee.ExamId));
            return DbHandler.ExecCommand("update Exam_List set ExamName=@ExamName,StartDate=@StartDate,EndDate=@EndDate,TimeSpan=@TimeSpan,TotalScore=@TotalScore,"
                + "PassScore=@PassScore,ModeId=@ModeId,StoreId=(select StoreId from Mode_List where ModeId=@ModeId),State=@State,[Option]=@Option where ExamId=@ExamId", p.ToArray());
        }

        /// <summary>
        /// 请求考试服务从考试中心下载考试（"OK" 为成功）
        /// </summary>
        public static string DownLoadExam(string centreIP, string examId)
        {
            // The request is one colon-joined text of DOWNEXAM, centreIP and examId, and the
            // service's reply is returned unchanged.
            return SocketClient.CallRemoteService("DOWNEXAM:" + centreIP + ":" + examId);
        }
    }
}
