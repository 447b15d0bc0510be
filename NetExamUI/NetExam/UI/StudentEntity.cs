using System;
using System.ComponentModel;

namespace Lorririx.NetExam.UI
{
    /// <summary>
    /// 考生实体，考生详细信息面板的PropertyGrid编辑其中文属性
    /// </summary>
    public class StudentEntity
    {
        public string 考号 { get; set; } = "";
        public string 姓名 { get; set; } = "";
        public string 性别 { get; set; } = "";
        public string 身份证号 { get; set; } = "";
        public string 组别 { get; set; } = "";
        public string 密码 { get; set; } = "";
        public string 岗位 { get; set; } = "";
        public string 人员类别 { get; set; } = "";

        [Browsable(false)]
        public string OnlineState { get; set; } = "";
        [Browsable(false)]
        public string SchoolId { get; set; } = "";
        [Browsable(false)]
        public string OldId { get; set; } = "";
    }
}
