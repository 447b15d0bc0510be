/*
 * Static data-access layer for exam scheduling. It builds SQL text and runs it through DbHandler
 * to read exams, exam times and placed students, to generate exam times, and to change student
 * exam rows (delete, continue, retake, open, submit); a few methods call remote services through
 * SocketClient. String values are embedded after SqlStr doubles their quotes, and integer ids
 * after SqlInt reparses them. SysEnv.UserRole, UserId and UserGroup narrow what the reads return.
 * GenExamTime relies on GetMaxExamTime and GetNonArrageStudents, and the "_ALL_" group row that
 * ReadExamBaseInfo adds is the Range value those helpers treat as every student.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Windows.Forms;

using Lorririx.API.Common;

namespace Lorririx.NetExam.BLL
{
    public class ExamTimeLogic
    {
        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlStr(string value)
        {
            // Doubling each quote keeps the value inside one quoted SQL literal, e.g. O'Neil
            // becomes O''Neil. Null stays null, and C# concatenation turns it into empty text, so
            // a null id compares against ''.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 将整数字段值规范为SQL数字文本
        /// </summary>
        private static string SqlInt(string value)
        {
            // Null is rejected with the same FormatException as unparsable text; long.Parse also
            // throws OverflowException for values beyond the long range.
            if (value == null) throw new FormatException();
            // Reparsing emits canonical digits, so only an integer reaches the SQL: " 007 "
            // becomes "7" and "-3" stays "-3".
            return long.Parse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }

        #region 读取数据
        /// <summary>
        /// 读取考试安排信息
        /// </summary>
        public static DataSet ReadExamTimeInfo()
        {
            string[] strSql;
            // An empty role, "1" or "2" sees every exam; any other role sees only exams whose
            // Master equals the current UserId, and only the exam times belonging to those exams.
            if (SysEnv.UserRole == string.Empty || SysEnv.UserRole == "1" || SysEnv.UserRole == "2")
            {
                strSql = new string[] { 
                    "select a.*,b.ModeName from Exam_List as a left join Mode_List as b on a.ModeId=b.ModeId order by StoreId,StartDate",
                    "select ExamId,RoomId,ExamTimeId,StartTime,EndTime from Exam_Time order by ExamTimeId"
                };
            }
            else
            {
                strSql = new string[] { 
                    "select a.*,b.ModeName from Exam_List as a left join Mode_List as b on a.ModeId=b.ModeId where a.Master = '" + SqlStr(SysEnv.UserId) + "' order by StoreId,StartDate",
                    "select ExamId,RoomId,ExamTimeId,StartTime,EndTime from Exam_Time where ExamId in (select ExamId from Exam_List where Master = '" + SqlStr(SysEnv.UserId) + "') order by ExamTimeId"
                };
            }
            
            // Table names pair with the queries by position, so the first result fills Exam_List
            // and the second Exam_Time.
            string[] tabName = new string[] { "Exam_List", "Exam_Time" };
            return DbHandler.ExecuteQuery(strSql, tabName);
        }

        /// <summary>
        /// 读取安排好的考生信息
        /// </summary>
        /// <param name="examId">考试ID，为空代表读取所有考试的考生</param>
        public static DataSet ReadExamStudentInfo(string examId)
        {
            string strSql;
            // Only string.Empty selects all exams. A null examId takes the first branch and,
            // through SqlStr, compares ExamID with ''. Both branches keep only rows with
            // ExamTimeId > 0, that is, students already placed in an exam time.
            if (examId != string.Empty)
                strSql = "select a.StudentId,a.Name,a.Sex,g.GroupName,b.Id,b.ExamId,b.RoomId,b.RoomName,b.ComputeName,"
                    + "b.ExamTimeId,b.SeatNo,c.Name as OnlineState,b.RetryTimes,b.LoginTime,b.LeaveTime,b.UsedTime "
                    + " from ((Stdnt_BaseInfo as a inner join Stdnt_ExamInfo as b on a.StudentId = b.StudentId) left join Stdnt_Group g on a.GroupId = g.GroupId left join Code_OnlineState as c on b.OnlineState = c.ID) "
                    + " where b.ExamID = '" + SqlStr(examId) +  "' and   b.ExamTimeId > 0";
            else
                strSql = "select a.StudentId,a.Name,a.Sex,g.GroupName,b.Id,b.ExamId,b.RoomId,b.RoomName,b.ComputeName,"
                    + "b.ExamTimeId,b.SeatNo,c.Name as OnlineState,b.RetryTimes,b.LoginTime,b.LeaveTime,b.UsedTime "
                    + " from ((Stdnt_BaseInfo as a inner join Stdnt_ExamInfo as b on a.StudentId = b.StudentId) left join Stdnt_Group g on a.GroupId = g.GroupId left join Code_OnlineState as c on b.OnlineState = c.ID) "
                    + " where b.ExamTimeId > 0";
            // The group filter is appended to whichever branch was chosen, because both end in a
            // where clause.
            if (SysEnv.UserGroup != string.Empty)
            {
                strSql += " and a.GroupId = '" + SqlStr(SysEnv.UserGroup) + "'";
            }

            return DbHandler.ExecuteQuery(strSql, "Stdnt_ExamInfo");
        }

        /// <summary>
        /// 读取当前考试所有登录考生的照片
        /// </summary>
        /// <param name="examId">当前考次Id</param>
        public static DataSet getMonitorStudentInfo(string examId)
        {
            // Only rows whose OnlineState is '1' are returned, so each row carries a Photo for a
            // student in that state.
            string strSql = "select StudentId,ComputeName,Photo from Stdnt_ExamInfo where ExamID = '" + SqlStr(examId) + "' and OnlineState = '1'";
            return DbHandler.ExecuteQuery(strSql, "Stdnt_ExamInfo");
        }
        /// <summary>
        /// 读取参加某次考试所有考生的登录状态
        /// </summary>
        /// <param name="examId">当前考次Id</param>
        public static DataSet getMonitorStudentState(string examId)
        {
            string strSql = "select StudentId,OnlineState from Stdnt_ExamInfo where ExamID = '" + SqlStr(examId) + "' and ExamTimeId > 0";
            return DbHandler.ExecuteQuery(strSql, "Stdnt_ExamInfo");
        }

        /// <summary>
        /// julianday times 1440 gives minutes, and the condition treats UsedTime as minutes.
        /// Example: a student who logged in 60 minutes ago with UsedTime 50 gives 60 - 50 = 10 &gt;
        /// 5, so the row moves from state '1' to '4'. With UsedTime 57 the result is 3 and the row
        /// is left alone.
        /// </summary>
        public static int setOffLineStudents()
        {
            string strSql = "update Stdnt_ExamInfo set OnlineState='4' " +
                " where OnlineState='1' and julianday('now','localtime')*1440 - julianday(LoginTime)*1440-UsedTime > 5";
            return DbHandler.ExecCommand(strSql);
        }
        #endregion
        #region 安排考试
        /// <summary>
        /// 读取考试基本信息
        /// </summary>
        public static DataSet ReadExamBaseInfo()
        {
            string[] strSql = null;
            if (SysEnv.UserRole == string.Empty || SysEnv.UserRole == "1" || SysEnv.UserRole == "2")
            {
                strSql = new string[] { 
                    "select a.*,b.ModeName from Exam_List as a left join Mode_List as b on a.ModeId=b.ModeId  order by ExamId",
                    "select GroupId,GroupName from Stdnt_Group order by GroupId"
                };
            }
            else
            {
                strSql = new string[] { 
                    string.Format("select a.*,b.ModeName from Exam_List as a left join Mode_List as b on a.ModeId=b.ModeId where a.Master = '{0}' order by ExamId",SqlStr(SysEnv.UserId)),
                    string.Format("select a.GroupId,a.GroupName from Stdnt_Group a inner join Sys_User b on a.GroupId = b.GroupId where b.UserId = '{0}' order by a.GroupId",SqlStr(SysEnv.UserId))
                };
            }

            string[] tabName = new string[] { "Exam_List", "Stdnt_Group" };
            DataSet ds = DbHandler.ExecuteQuery(strSql, tabName);
            // The synthetic entry is added only when more than one group is returned. With a
            // single group, callers see just that group.
            if (ds.Tables["Stdnt_Group"].Rows.Count > 1)
            {
                DataRow dr = ds.Tables["Stdnt_Group"].NewRow();
                // "_ALL_" is the Range value that GetNonArrageStudentCount and
                // GetNonArrageStudents treat as "no group filter".
                dr["GroupId"] = "_ALL_";
                dr["GroupName"] = "(所有考生)";
                ds.Tables["Stdnt_Group"].Rows.InsertAt(dr, 0);
                // AcceptChanges marks the inserted row as unchanged, so it is not reported as a
                // pending added row.
                ds.AcceptChanges();
            }
            
            return ds;
        }

        /// <summary>
        /// 获取未安排的学生计数
        /// </summary>
        public static int GetNonArrageStudentCount(string Range, string ExamId)
        {
            string strSql, strValue;
            // "Unarranged" means the student has no Stdnt_ExamInfo row for this exam at all,
            // whatever its ExamTimeId.
            if (Range == "_ALL_")
            {
                strSql = "select count(*) from Stdnt_BaseInfo where StudentId not in (select StudentId from Stdnt_ExamInfo where ExamId = '" + SqlStr(ExamId) + "')";
            }
            else
            {
                strSql = "select count(*) from Stdnt_BaseInfo where GroupId = '" + SqlStr(Range) + "' and StudentId not in (select StudentId from Stdnt_ExamInfo where ExamId = '" + SqlStr(ExamId) + "')";
            }
            strValue = DbHandler.ExecuteScalar(strSql);
            // The count comes back from ExecuteScalar as text and is converted with
            // Func.ConvertToInt32.
            return Func.ConvertToInt32(strValue);
            
        }
        /// <summary>
        /// 获取未安排的学生
        /// </summary>
        public static DataTable GetNonArrageStudents(string Range, string ExamId)
        {
            string strSql;
            // Same selection as GetNonArrageStudentCount, returning the StudentId rows instead of
            // their count.
            if (Range == "_ALL_")
            {
                strSql = "select StudentId from Stdnt_BaseInfo where StudentId not in"
                    + "(select StudentId from Stdnt_ExamInfo where ExamId = '" + SqlStr(ExamId) + "')";
            }
            else
            {
                strSql = "select StudentId from Stdnt_BaseInfo where GroupId = '" + SqlStr(Range) + "' and StudentId not in"
                    + "(select StudentId from Stdnt_ExamInfo where ExamId = '" + SqlStr(ExamId) + "')";
            }
            
            return DbHandler.ExecuteQuery(strSql, "Stdnt_ExamInfo").Tables[0];
        }
        /// <summary>
        /// 生成考试时间
        /// </summary>
        public static void GenExamTime(string Range, string ExamId, int iRoomCapacity, string BeginTime, string EndTime, int iRtyTimes)
        {
            // New exam time ids continue after the highest existing one for the exam, starting at
            // max + 1. Example: max 2, capacity 30 and 65 unarranged students give time 3 (seats
            // 1-30), time 4 (seats 1-30) and time 5 (seats 1-5).
            UniqueID uid = new UniqueID();
            List<string> lstSql = new List<string>();
            int maxExamTime = GetMaxExamTime(ExamId);
            int iCurTime = 1;
            int iAlready = 0;
            int iSeatNo = 1;
            int iExamTime = maxExamTime + iCurTime;
            // The first exam time row is always queued, even when no student is unarranged, so a
            // call with zero students still adds one empty exam time.
            lstSql.Add(InsertNewExamTime(ExamId, iExamTime, BeginTime, EndTime));
            DataTable dt = GetNonArrageStudents(Range, ExamId);
            foreach (DataRow dr in dt.Rows)
            {
                // Every placed student gets RoomId 1, the current exam time and seat, RetryTimes
                // from iRtyTimes, and zero for UsedTime and OnlineState.
                lstSql.Add(string.Format("insert into Stdnt_ExamInfo(StudentId,ExamId,RoomId,ExamTimeId,SeatNo,IsJudge,ExamType,UsedTime,RetryTimes,OnlineState) values('{0}','{1}',{2},{3},{4},'0','0',0,{5},0)",
                            SqlStr(dr["StudentId"].ToString()), SqlStr(ExamId), "1", iExamTime, iSeatNo, iRtyTimes));
                iAlready++;
                iSeatNo++;
                if (iSeatNo > iRoomCapacity)
                {
                    // A new exam time opens only while students remain. With exactly 60 students
                    // and capacity 30, the 60th fills time max+2 and no empty third time is
                    // queued.
                    if (iAlready < dt.Rows.Count)
                    {
                        iCurTime++;
                        iExamTime = maxExamTime + iCurTime;
                        // This is the same statement InsertNewExamTime builds, with RoomId fixed
                        // to "1".
                        lstSql.Add(string.Format("insert into Exam_Time(ExamId,RoomId,ExamTimeId,StartTime,EndTime) values('{0}','{1}',{2},'{3}','{4}')",
                           SqlStr(ExamId), "1", iExamTime, SqlStr(BeginTime), SqlStr(EndTime)));
                        iSeatNo = 1;
                    }
                }
            }
            // All inserts are built first and then passed to DbHandler in a single call, so
            // nothing is written if reading the students fails.
            DbHandler.ExecCommand(lstSql.ToArray());
        }
        #region 调整考次
        private static int[] GetRoomSeat(string RoomId)
        {
            
            // The result is ordered as [Rows, Cols, Capacity]. It stays all zeros when the room
            // has no Schl_Place row.
            int[] items = new int[] { 0, 0, 0 };
            // SqlInt throws FormatException for a RoomId that is not an integer before any query
            // runs.
            string strSql = "select [Rows],[Cols],[Capacity] from Schl_Place where RoomId=" + SqlInt(RoomId);
            DataSet ds = DbHandler.ExecuteQuery(strSql, "Schl_Place");
            if (ds.Tables[0].Rows.Count > 0)
            {
                items[0] = Func.ConvertToInt32(ds.Tables[0].Rows[0]["Rows"].ToString().Trim());
                items[1] = Func.ConvertToInt32(ds.Tables[0].Rows[0]["Cols"].ToString().Trim());
                items[2] = Func.ConvertToInt32(ds.Tables[0].Rows[0]["Capacity"].ToString().Trim());
            }
            return items;
        }
        private static int GetMaxExamTime(string ExamId)
        {
            string sql = string.Format("select max(ExamTimeId) from Exam_Time where ExamId='{0}'", SqlStr(ExamId));
            string val = DbHandler.ExecuteScalar(sql);
            // max() over no rows yields nothing, and the empty text maps to 0, so the first
            // generated time for a new exam is 1.
            if (val.Trim() != string.Empty)
            {
                return Func.ConvertToInt32(val);
            }
            else
            {
                return 0;
            }
        }

        private static string InsertNewExamTime(string strExamID, int ExamTimes, string strBeginTime, string strEndTime)
        {
            string strFmt = "insert into Exam_Time(ExamId,RoomId,ExamTimeId,StartTime,EndTime) values('{0}','{1}',{2},'{3}','{4}')";
            string sqlTime = string.Format(strFmt, SqlStr(strExamID), "1", ExamTimes, SqlStr(strBeginTime), SqlStr(strEndTime));
            return sqlTime; 
        }
        /// <summary>
        /// 修改考试时间
        /// </summary>
        public static void UpdateExamTime(string strExamID, int ExamTimes, string strBeginTime, string strEndTime)
        {
            // ExamTimes is an int and is appended as digits; only the start and end texts go
            // through SqlStr.
            string sqlExamTime = "update Exam_Time set StartTime='" + SqlStr(strBeginTime) + "',EndTime='" + SqlStr(strEndTime) + "' where ExamId='" + SqlStr(strExamID) + "' and ExamTimeId=" + ExamTimes;
            DbHandler.ExecCommand(sqlExamTime);
        }

        /// <summary>
        /// 重置考试时间
        /// </summary>
        public static void ResetExamTime(string strExamID, string RoomId)
        {
            // Rows are removed by exam and room, across every exam time in that room. Unlike
            // DeleteExamTime, online state is not checked first.
            string[] sqlExamTime = new string[] {   
                "delete from Exam_Time where ExamId='" + SqlStr(strExamID) + "' and RoomId=" + SqlInt(RoomId),
                "delete from Stdnt_ExamInfo where ExamId='" + SqlStr(strExamID) + "' and RoomId=" + SqlInt(RoomId)
            };
            DbHandler.ExecCommand(sqlExamTime);
        }

        /// <summary>
        /// 删除某一场考试
        /// </summary>
        public static void DeleteExamTime(string ExamID,string Times)
        {
            // The check runs before any delete, so the exception leaves both tables untouched.
            if (IsUsing(ExamID, Times))
            {
                throw new Exception("该考次正在考试中，不允许删除！");
            }
            // Removes the exam time row and every student row assigned to it, for this exam only.
            string[] sqlExamTime = new string[] { 
                "delete from Exam_Time where ExamId='" + SqlStr(ExamID) + "'and ExamTimeId=" + SqlInt(Times), 
                "delete from Stdnt_ExamInfo where ExamId='" + SqlStr(ExamID) + "' and ExamTimeId=" + SqlInt(Times) 
            };
            DbHandler.ExecCommand(sqlExamTime);
        }

        /// <summary>
        /// 删除某次考试的所有考次
        /// </summary>
        public static void DeleteExamTime(string ExamID)
        {
            // Any student of this exam in state '1' or '2', in any exam time, blocks the deletion
            // of all its exam times.
            if (IsUsing(ExamID))
            {
                throw new Exception("该考试正在考试中，不允许删除考次！");
            }
            string[] sqlExamTime = new string[] { 
                "delete from Exam_Time where ExamId='" + SqlStr(ExamID) + "'", 
                "delete from Stdnt_ExamInfo where ExamId='" + SqlStr(ExamID) + "'" 
            };
            DbHandler.ExecCommand(sqlExamTime);
        }
        /// <summary>
        /// 此场次是否在考试
        /// </summary>
        private static bool IsUsing(string ExamID,string Times)
        {
            // Counts the exam time's students whose state is '1' or '2'; any count above zero
            // means the exam time is treated as in use.
            string strSql = "select count(*) from Stdnt_ExamInfo where ExamId='" + SqlStr(ExamID) + "' and ExamTimeId ="+SqlInt(Times)+" and (OnlineState='1' or OnlineState='2')";
            string strVal = DbHandler.ExecuteScalar(strSql);
            if (Func.ConvertToInt32(strVal) > 0)
                return true;
            else
                return false;
        }
        /// <summary>
        /// 此考试是否在考试中
        /// </summary>
        private static bool IsUsing(string ExamID)
        {
            string strSql = "select count(*) from Stdnt_ExamInfo where ExamId='" + SqlStr(ExamID) + "' and (OnlineState = '1' or OnlineState = '2')";
            string strVal = DbHandler.ExecuteScalar(strSql);
            if (Func.ConvertToInt32(strVal) > 0)
                return true;
            else
                return false;
        }
        /// <summary>
        /// 根据学号从正在考试台中删除学生
        /// </summary>
        public static int DeleteStudentFromExam(List<string> StudentIds, string ExamId)
        {
            // The id list text comes from Func.AddFormat; the ExamId condition keeps the same
            // students' rows for other exams.
            string strSql = "delete from Stdnt_ExamInfo where StudentId in (" + Func.AddFormat(StudentIds) + ") " +
                " and ExamId='" + SqlStr(ExamId) + "'";

            return DbHandler.ExecCommand(strSql);
        }

        /// <summary>
        /// 根据考生考试信息对应的ID从正在考试台中删除学生
        /// </summary>
        public static int DeleteStudentFromExam(List<string> lstId)
        {
            List<string> strSql = new List<string>();
            foreach(string Id in lstId)
            {
                // Each id is checked by SqlInt while the list is built, so one non-integer id
                // throws before any delete is sent.
                strSql.Add(string.Format("delete from Stdnt_ExamInfo where ID={0}",SqlInt(Id)));
            }

            return DbHandler.ExecCommand(strSql.ToArray());
        }
        /// <summary>
        /// 继续考试,根据学号
        /// </summary>
        public static int ContinueExam(List<string> lstSid, string ExamId)
        {
            // max(1, RetryTimes) is SQLite's two-argument max, so a count of 0 becomes 1 and 3
            // stays 3. The row moves to state '2' with ExamType '1'.
            string strSql = "update Stdnt_ExamInfo set IsJudge='0',ExamType='1',OnlineState='2',RetryTimes = max(1,RetryTimes) " +
                " where StudentId in (" + Func.AddFormat(lstSid) +
                ") and ExamId='" + SqlStr(ExamId) + "'";

            return DbHandler.ExecCommand(strSql);
        }

        /// <summary>
        /// 继续考试,根据考生考试信息对应的ID
        /// </summary>
        public static int ContinueExam(List<string> lstId)
        {
            List<string> strSql = new List<string>();
            foreach (string Id in lstId)
            {
                strSql.Add(string.Format("update Stdnt_ExamInfo set IsJudge='0',ExamType='1',OnlineState='2',RetryTimes = max(1,RetryTimes) "
                    +" where ID={0}", SqlInt(Id)));
            }

            return DbHandler.ExecCommand(strSql.ToArray());
        }
        /// <summary>
        /// 重考，根据学号
        /// </summary>
        public static int ResetExam(List<string> lstSid, string ExamID)
        {
            // Puts the row back to state '0' with ExamType '2', clears time used, login, leave and
            // RoomName, and adds one retry: RetryTimes 1 becomes 2.
            string strSql = "update Stdnt_ExamInfo set IsJudge='0',ExamType='2',OnlineState='0',"
                + "UsedTime=0,RetryTimes=RetryTimes+1,LoginTime='',LeaveTime='',RoomName='' where StudentId in (" 
                + Func.AddFormat(lstSid) + ") and ExamId='" + SqlStr(ExamID) + "'";

            return DbHandler.ExecCommand(strSql);
        }
        /// <summary>
        /// 重考
        /// </summary>
        public static int ResetExam(List<string> lstId)
        {
            List<string> strSql = new List<string>();
            foreach (string Id in lstId)
            {
                strSql.Add(string.Format("update Stdnt_ExamInfo set IsJudge='0',ExamType='2',OnlineState='0',"
                + "UsedTime=0,RetryTimes=RetryTimes+1,LoginTime='',LeaveTime='',RoomName='' where  ID={0}", SqlInt(Id)));
            }

            return DbHandler.ExecCommand(strSql.ToArray());
        }
        /// <summary>
        /// 开考,根据学号
        /// </summary>
        public static int OpenExam(List<string> StudentIds, string ExamID)
        {
            // Only rows currently in state '3' change to '0'. This by-student form leaves
            // LoginTime, LeaveTime and UsedTime as they were.
            string strSql = "update Stdnt_ExamInfo set OnlineState='0' where StudentId in (" + Func.AddFormat(StudentIds) + ") " +
                " and ExamId='" + SqlStr(ExamID) + "' and OnlineState = '3'";

            return DbHandler.ExecCommand(strSql);
        }
        /// <summary>
        /// 开考,根据考生考试信息对应的ID从正在考试台开考学生
        /// </summary>
        public static int OpenExam(List<string> lstId)
        {
            List<string> strSql = new List<string>();
            foreach (string Id in lstId)
            {
                // Unlike the by-student form, this also clears login and leave times, UsedTime and
                // RoomName as each row moves from '3' to '0'.
                strSql.Add(string.Format("update Stdnt_ExamInfo set OnlineState='0',LoginTime='',LeaveTime='',UsedTime=0,RoomName='' where  ID={0}  and OnlineState = '3'", SqlInt(Id)));
            }
            return DbHandler.ExecCommand(strSql.ToArray());
        }
        /// <summary>
        /// 交卷，根据学号
        /// </summary>
        public static int CommitExam(List<string> lstSids, string ExamID)
        {
            string strSql = string.Format("update Stdnt_ExamInfo set OnlineState='9',UsedTime=0,LeaveTime=datetime('now','localtime'),RoomName='' where StudentId in ({0}) " 
                + " and ExamId='{1}'", Func.AddFormat(lstSids), SqlStr(ExamID) );
            List<string> lstPapers = new List<string>();
            foreach (string Sid in lstSids)
            {
                // Each paper path is relative, in the form <id>\Paper_<id>.epp; for student S01 it
                // is S01\Paper_S01.epp.
                lstPapers.Add(Sid + "\\Paper_" + Sid + ".epp");
            }
            // Papers are judged before the state update, so if JudgePaper throws, the rows are not
            // moved to state '9'.
            ResultLogic.JudgePaper(ExamID, lstPapers);
            return DbHandler.ExecCommand(strSql);
        }
        #endregion
        #endregion
        public static void DeletePaper2(string strStudentId)
        {
            string strSql = "select ExamId from Stdnt_ExamInfo where StudentId='" + SqlStr(strStudentId) + "'";
            // The query has no ordering, so when the student has rows for several exams, the
            // ExamId used is whichever one the scalar query returns.
            string strExamID = DbHandler.ExecuteScalar(strSql).Trim();
            // Builds <startup folder>\ExamPage\<examId>\<studentId>. The folder and everything
            // inside it is removed only if it exists.
            string strSpecialFolder = Application.StartupPath + "\\ExamPage\\" + strExamID + "\\" + strStudentId;
            if (System.IO.Directory.Exists(strSpecialFolder)) System.IO.Directory.Delete(strSpecialFolder, true); 
        }
        /// <summary>
        /// 向指定IP对应的ｓｅｒｖｉｃｅ服务发送告警消息
        /// </summary>
        /// <param name="lstIPs">IP列表</param>
        public static string SendWarning(List<string> lstIPs)
        {
            MessageBody mbody = new MessageBody();
            // The IP list travels in SqlStringCollection, and the "WARNING" command name selects
            // the remote action; the service's reply text is returned.
            mbody.SqlStringCollection = lstIPs.ToArray();
            return SocketClient.CallRemoteService("WARNING", mbody);
        }
        /// <summary>
        /// 通知指令执行服务封闭某次考试
        /// </summary>
        /// <param name="examId">考试ID</param>
        public static string CloseEaxam(string examId,List<string> lst)
        {
            MessageBody mbody = new MessageBody();
            // StoreId carries the exam id, and the list is passed with the "CLSEXAM" command.
            mbody.StoreId = examId; 
            mbody.SqlStringCollection = lst.ToArray();
            return SocketClient.CallRemoteService("CLSEXAM", mbody);
        }

        public static string CloseEaxam(List<string> lst)
        {
            MessageBody mbody = new MessageBody();
            // Same command as the overload above, but StoreId is left at whatever a new
            // MessageBody holds.
            mbody.SqlStringCollection = lst.ToArray();
            return SocketClient.CallRemoteService("CLSEXAM", mbody);
        }
    }
}
