/*
 * Carries one Exam_List row as text fields with no logic; DlgExamInfo fills and saves it, and
 * FmExamDefine reads Master from it to decide who may edit.
 */
namespace Lorririx.NetExam.Common
{
    /// <summary>
    /// 考试信息实体（Exam_List）
    /// </summary>
    public class ExamEntity
    {
        public string ExamId { get; set; }
        public string ExamName { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string TimeSpan { get; set; }
        public string TotalScore { get; set; }
        public string PassScore { get; set; }
        public string ModeId { get; set; }
        /// <summary>
        /// Only "1", after trimming, counts as open; DlgExamInfo writes back "1" or "0".
        /// </summary>
        public string State { get; set; }
        /// <summary>考试选项，以 | 分隔，首位 1 表示允许考生查看成绩</summary>
        public string Option { get; set; }
        /// <summary>创建考试的用户，空表示任何人可编辑</summary>
        public string Master { get; set; }
    }
}
