/*
 * Stateless helpers used across the program to turn user and file input into consistent values.
 * The numeric parsers return 0 instead of throwing. Other helpers normalise text, build quoted SQL
 * lists and identifiers, compare versions, produce display labels, scale photos and convert RTF to
 * plain HTML. Most of them map null input to an empty or zero result.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Lorririx.API.Common
{
    /// <summary>
    /// 公共函数
    /// </summary>
    public static class Func
    {
        public static int ConvertToInt32(string s)
        {
            int i;
            // An invariant-culture integer is tried first, then a double truncated toward zero. So
            // "3.7" gives 3 and "1e3" gives 1000, while text, null and values beyond int range
            // give 0.
            if (s != null && int.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
                return i;
            double d = ConvertToDouble(s);
            return d > int.MaxValue || d < int.MinValue ? 0 : (int)d;
        }

        public static double ConvertToDouble(string s)
        {
            double d;
            // With the invariant culture, "1.5" parses everywhere, and "1,5" does not parse, so it
            // gives 0.
            return s != null && double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
        }

        public static decimal ConvertToDecimal(string s)
        {
            decimal d;
            return s != null && decimal.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
        }

        //全角转半角
        public static string ToDBC(string s)
        {
            if (s == null) return "";
            char[] c = s.ToCharArray();
            for (int i = 0; i < c.Length; i++)
            {
                // U+3000 becomes a plain space, and U+FF01 to U+FF5E are shifted down by 0xFEE0
                // onto ASCII. For example, U+FF21 becomes 'A' (U+0041) and U+FF11 becomes '1'.
                if (c[i] == '\u3000') c[i] = ' ';
                else if (c[i] > '\uFF00' && c[i] < '\uFF5F') c[i] = (char)(c[i] - 0xFEE0);
            }
            return new string(c);
        }

        //判断题答案统一为 T/F
        public static string ConvertJudgeResult(string s)
        {
            // The input is trimmed and upper-cased first, so " true " and "yes" both match.
            // Unrecognised input comes back in that form, so "maybe" gives "MAYBE".
            string v = (s ?? "").Trim().ToUpper();
            switch (v)
            {
                case "T": case "TRUE": case "Y": case "YES": case "1": case "对": case "√": case "正确": case "是":
                    return "T";
                case "F": case "FALSE": case "N": case "NO": case "0": case "错": case "×": case "X": case "错误": case "否":
                    return "F";
            }
            return v;
        }

        private static string Quote(string s)
        {
            // Single quotes are doubled, so O'Neil becomes 'O''Neil'; null becomes ''.
            return "'" + (s ?? "").Replace("'", "''") + "'";
        }

        //生成 'a','b' 形式的 IN 列表
        public static string AddFormat(List<string> ids)
        {
            return Serialize(ids == null ? new string[0] : ids.ToArray());
        }

        public static string Serialize(string[] ids)
        {
            // An empty or null list gives '' so that IN('') stays valid SQL; ["a","b"] gives
            // 'a','b'.
            if (ids == null || ids.Length == 0) return "''";
            return string.Join(",", Array.ConvertAll(ids, Quote));
        }

        //短编号：仅字母数字，可用于文件名和SQL标识符
        public static string ShortGuid()
        {
            byte[] b = Guid.NewGuid().ToByteArray();
            // Masking with long.MaxValue clears the sign bit, so the remainders below are never
            // negative.
            long v = BitConverter.ToInt64(b, 0) & long.MaxValue;
            const string chars = "abcdefghijklmnopqrstuvwxyz0123456789";
            StringBuilder sb = new StringBuilder("s");
            // Twelve base-36 digits are written least significant first, after a leading 's', so
            // the result is always 13 characters and starts with a letter.
            for (int i = 0; i < 12; i++)
            {
                sb.Append(chars[(int)(v % chars.Length)]);
                v /= chars.Length;
            }
            return sb.ToString();
        }

        //服务器版本较新时返回true
        public static bool CompareVersion(string client, string server)
        {
            string[] c = (client ?? "").Trim().Split('.');
            string[] s = (server ?? "").Trim().Split('.');
            // Missing parts count as 0 and parts compare as numbers: 1.2 against 1.2.0 gives
            // false, and 1.9 against 1.10 gives true. Non-numeric parts read as 0.
            for (int i = 0; i < Math.Max(c.Length, s.Length); i++)
            {
                int ci = i < c.Length ? ConvertToInt32(c[i]) : 0;
                int si = i < s.Length ? ConvertToInt32(s[i]) : 0;
                if (si != ci) return si > ci;
            }
            return false;
        }

        public static void DelTree(string path)
        {
            if (Directory.Exists(path))
                Directory.Delete(path, true);
        }

        /// <summary>
        /// Unknown or null codes give an empty string.
        /// </summary>
        public static string GetQuestionTypeName(string type)
        {
            switch ((type ?? "").Trim())
            {
                case "1": return "单选题";
                case "2": return "多选题";
                case "3": return "判断题";
                case "4": return "填空题";
                case "5": return "操作题";
                case "6": return "应用题";
                case "7": return "程序输入题";
            }
            return "";
        }

        //阿拉伯数字转中文数字(一、二…九十九)
        public static string numberToUpper(int n)
        {
            const string d = "零一二三四五六七八九";
            // Only 0 to 99 are converted; any other number comes back as digits. From 10 to 19 the
            // leading one is left out, so 15 gives 十五, 20 gives 二十 and 35 gives 三十五.
            if (n < 0 || n > 99) return n.ToString();
            if (n < 10) return d[n].ToString();
            return (n >= 20 ? d[n / 10].ToString() : "") + "十" + (n % 10 > 0 ? d[n % 10].ToString() : "");
        }

        //缩放到照片框大小(126x148)
        public static Image ResizeImage(Image img)
        {
            // The image is stretched to exactly 126x148 without keeping its aspect ratio. img is
            // not changed, and the caller owns the new bitmap.
            Bitmap bmp = new Bitmap(126, 148);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage(img, 0, 0, 126, 148);
            }
            return bmp;
        }

        //RTF转HTML：去掉控制字和控制组，保留文字，段落转为<br/>
        public static string Rtf2Html(string rtf)
        {
            if (rtf == null) return "";
            StringBuilder sb = new StringBuilder();
            // Each '{' pushes the current skipping state and the matching '}' pops it, so skipping
            // switched on inside a group ends when that group closes.
            Stack<bool> skip = new Stack<bool>();
            bool skipping = false;
            int i = 0;
            Encoding gb = Encoding.GetEncoding("GB2312");
            // \'hh escapes are collected as raw bytes and decoded together as GB2312, so a
            // two-byte character split across two escapes decodes correctly. flush runs before any
            // other output to keep the text in order.
            List<byte> bytes = new List<byte>();
            Action flush = () => { if (bytes.Count > 0) { Append(sb, gb.GetString(bytes.ToArray())); bytes.Clear(); } };
            while (i < rtf.Length)
            {
                char c = rtf[i];
                // A group that starts with \* is an optional destination and is skipped entirely.
                if (c == '{') { skip.Push(skipping); i++; if (i + 1 < rtf.Length && rtf[i] == '\\' && rtf[i + 1] == '*') skipping = true; continue; }
                if (c == '}') { flush(); skipping = skip.Count > 0 ? skip.Pop() : false; i++; continue; }
                if (c == '\r' || c == '\n') { i++; continue; }
                if (c != '\\')
                {
                    flush();
                    if (!skipping) Append(sb, c.ToString());
                    i++;
                    continue;
                }
                // 控制符
                i++;
                // A lone trailing backslash ends the conversion.
                if (i >= rtf.Length) break;
                char n = rtf[i];
                if (n == '\'' && i + 2 < rtf.Length)
                {
                    // The two hex digits become one byte: \'b0 adds 0xB0.
                    if (!skipping) bytes.Add(Convert.ToByte(rtf.Substring(i + 1, 2), 16));
                    i += 3;
                    continue;
                }
                flush();
                if (!char.IsLetter(n))
                {
                    // \\, \{ and \} produce the literal character; every other control symbol is
                    // dropped.
                    if (!skipping && (n == '\\' || n == '{' || n == '}')) Append(sb, n.ToString());
                    i++;
                    continue;
                }
                // The match takes the control word, an optional signed number and one delimiting
                // space, which is consumed along with them.
                Match m = Regex.Match(rtf.Substring(i), @"^([a-zA-Z]+)(-?\d+)? ?");
                string word = m.Groups[1].Value;
                i += m.Length;
                switch (word)
                {
                    // These destinations hold no body text, so skipping stays on until their group
                    // closes.
                    case "fonttbl": case "colortbl": case "stylesheet": case "info": case "pict": case "header": case "footer": case "listtable": case "listoverridetable":
                        skipping = true; break;
                    case "par": case "line":
                        if (!skipping) sb.Append("<br/>"); break;
                    case "tab":
                        if (!skipping) sb.Append("&nbsp;&nbsp;&nbsp;&nbsp;"); break;
                    case "u":
                        int code;
                        if (!skipping && int.TryParse(m.Groups[2].Value, out code))
                            sb.Append(HtmlEncode(((char)(code < 0 ? code + 65536 : code)).ToString()));
                        // Only a '?' fallback character is skipped; any other fallback text is
                        // kept as ordinary text.
                        if (i < rtf.Length && rtf[i] == '?') i++;
                        break;
                }
            }
            flush();
            return sb.ToString();
        }

        private static void Append(StringBuilder sb, string text)
        {
            sb.Append(HtmlEncode(text));
        }

        //只转义HTML特殊字符，中文保持原样
        internal static string HtmlEncode(string s)
        {
            // '&' is replaced first so the entities added afterwards are not escaped a second
            // time. Non-ASCII text is left as it is.
            return (s ?? "").Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
        }
    }
}
