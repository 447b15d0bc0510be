/*
 * Builds SQL text that reads examinee rows joined with their exam time slots, for a whole exam,
 * one sitting, a chosen set of students or a single student. It runs the text through
 * DbHandler.ExecuteQuery and returns a DataSet whose table is named "Examnees". Each
 * caller-supplied value is placed inside a single-quoted literal after EscapeSql doubles its
 * quotes. The left join on Exam_Time keeps rows whose sitting has no time entry, leaving StartTime
 * and EndTime null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorririx.API.Common;

namespace Lorririx.NetExam.BLL
{
    public class CertPrinter
    {
        /// <summary>
        /// Doubles each single quote, so O'Neil becomes O''Neil inside the quoted literal; null
        /// becomes an empty string.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        public static DataSet getStudents(string ExamId, string ExamTimeId)
        {
            string strwhere;
            // Only an empty string drops the sitting filter; a null ExamTimeId takes this branch
            // and matches s.ExamTimeId = ''.
            if (ExamTimeId != string.Empty)
            {
                strwhere = "s.ExamId = '" + EscapeSql(ExamId) + "' and s.ExamTimeId = '" + EscapeSql(ExamTimeId) + "'";
            }
            else
            {
                strwhere = "s.ExamId = '" + EscapeSql(ExamId) + "'";
            }
            string sql = "select a.StudentId,a.ExamneeId,a.Name,a.Sex,a.Photo,s.RoomName,s.SeatNo,k.StartTime,k.EndTime "
            + "from ((Stdnt_BaseInfo as a inner join Stdnt_ExamInfo s on a.StudentId = s.StudentId) "
            + "left join Exam_Time k on s.ExamId=k.ExamId and s.ExamTimeId=k.ExamTimeId) where " + strwhere;

            return DbHandler.ExecuteQuery(sql, "Examnees");
        }

        public static DataSet getStudents(string ExamId, List<string> lst)
        {
            string strIds = "";
            foreach (string s in lst)
            {
                strIds += "'" + EscapeSql(s) + "',";
            }

            // Trims the trailing comma, so ids a and b give ('a','b').
            strIds = "(" + strIds.TrimEnd(',') + ")";
            string sql = "select a.StudentId,a.ExamneeId,a.Name,a.Sex,a.Photo,s.RoomName,s.SeatNo,k.StartTime,k.EndTime "
            + "from ((Stdnt_BaseInfo as a inner join Stdnt_ExamInfo s on a.StudentId = s.StudentId) "
            + "left join Exam_Time k on s.ExamId=k.ExamId and s.ExamTimeId=k.ExamTimeId) where s.ExamId ='" + EscapeSql(ExamId) + "' and "
            + " s.StudentId in " + strIds;

            return DbHandler.ExecuteQuery(sql, "Examnees");
        }

        public static DataSet getAllStudents(string strExamId)
        {
            // Reads name, sex and photo from Stdnt_ExamInfo itself instead of joining
            // Stdnt_BaseInfo, so students without a base record are still returned.
            string sql = "select s.StudentId,s.ExamneeId,s.Name,s.Sex,s.Photo,s.RoomName,s.SeatNo,k.StartTime,k.EndTime from "
                + "(Stdnt_ExamInfo s left join Exam_Time k on s.ExamId=k.ExamId and s.ExamTimeId=k.ExamTimeId) "
                + "where s.ExamId='" + EscapeSql(strExamId) + "'";

            return DbHandler.ExecuteQuery(sql, "Examnees");
        }

        /// <summary>
        /// Filters by StudentId alone across all exams, and adds SchoolId, RoomId and ExamTimeId to
        /// the columns.
        /// </summary>
        public static DataSet getSingleStudent(string studentId)
        {
            string sql = "select s.StudentId,s.ExamneeId,s.SchoolId,s.Name,s.Sex,s.Photo,s.RoomId,s.RoomName,s.ExamTimeId"
                + ",s.SeatNo,k.StartTime,k.EndTime from"
            + "(Stdnt_ExamInfo s left join Exam_Time k on s.ExamId=k.ExamId and s.ExamTimeId=k.ExamTimeId)" 
            + " where s.StudentId='" + EscapeSql(studentId) + "'";
            
            return DbHandler.ExecuteQuery(sql, "Examnees");
        }
    }
}
