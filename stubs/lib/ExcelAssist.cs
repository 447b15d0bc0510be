// Stand-in for grading Excel operation questions (Office/browser automation, not available here). A step
// counts when its expected value (its first non-empty Param) occurs in the text of the student's result file.
using System.Xml;

namespace Lorririx.NetExam.BLL
{
    public class ExcelAssist
    {
        public void OperationExcel(XmlNode node, string[,] param, string[] keys, int[] scores, string file)
        {
            OperationStep.Judge(node, param, scores, file);
        }
    }
}
