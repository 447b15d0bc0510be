namespace Lorririx.API.Common
{
    /// <summary>
    /// 唯一编号（ExamTimeLogic.GenExamTime 创建后未使用）
    /// </summary>
    public class UniqueID
    {
        public UniqueID()
        {
        }
    }
}
