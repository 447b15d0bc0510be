namespace Lorririx.API.Common
{
    /// <summary>
    /// 参数项：Parent 为 "" 表示新参数(insert)，"1" 表示已有参数(update)
    /// </summary>
    public class MyListItem
    {
        public string Parent { get; set; }
        public string TextField { get; set; }
        public string ValueField { get; set; }
    }
}
