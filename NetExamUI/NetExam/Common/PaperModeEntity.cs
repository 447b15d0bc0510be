namespace Lorririx.NetExam.Common
{
    /// <summary>
    /// 试卷模式实体（FmExamDefine 仅声明字段，未使用）
    /// </summary>
    public class PaperModeEntity
    {
    }
}
