// Stand-in for grading Windows file-operation questions (Windows shell inspection, not available here).
// A step counts when its expected value (its first non-empty Param) is the name of a file or folder under
// the answer folder, or occurs in the text of the answer file.
using System;
using System.IO;
using System.Text;
using System.Xml;

namespace Lorririx.NetExam.BLL
{
    public class WindowsAssist
    {
        public void OperationWindows(XmlNode node, string[,] param, string[] keys, int[] scores, string file)
        {
            OperationStep.Judge(node, param, scores, file);
        }
    }

    /// <summary>
    /// Shared by the six operation-question stand-ins: scores each step from the student's result
    /// file or folder and writes the sum of the counted HasScore into the node's Result.
    /// </summary>
    internal static class OperationStep
    {
        public static void Judge(XmlNode node, string[,] param, int[] scores, string file)
        {
            string text = null;
            string[] names = null;
            if (Directory.Exists(file))
            {
                names = Directory.GetFileSystemEntries(file, "*", SearchOption.AllDirectories);
                for (int i = 0; i < names.Length; i++) names[i] = Path.GetFileName(names[i]);
            }
            else if (File.Exists(file))
            {
                byte[] b = File.ReadAllBytes(file);
                text = Encoding.UTF8.GetString(b) + "\n" + Encoding.GetEncoding("GB2312").GetString(b);
            }

            int total = 0;
            for (int i = 0; i < scores.Length; i++)
            {
                string expected = null;
                for (int j = 0; j < param.GetLength(1) && string.IsNullOrEmpty(expected); j++)
                    expected = (param[i, j] ?? "").Trim();
                if (string.IsNullOrEmpty(expected)) continue;
                if ((text != null && text.IndexOf(expected, StringComparison.OrdinalIgnoreCase) >= 0)
                    || (names != null && Array.Exists(names, n => string.Equals(n, expected, StringComparison.OrdinalIgnoreCase))))
                    total += scores[i];
            }
            node.Attributes["Result"].Value = total.ToString();
        }
    }
}
