/*
 * Plain property bag for one Schl_Baseinfo row, with no logic and no validation; every field is
 * text except AuditFlag, which is an int, and values pass through exactly as they are set.
 */
namespace Lorririx.NetExam.BLL
{
    /// <summary>
    /// 考点(单位)信息 (Schl_Baseinfo)
    /// </summary>
    public class SchoolEntity
    {
        public string ID { get; set; }
        public string SchoolId { get; set; }
        public string OldSchoolId { get; set; }
        public string SchoolName { get; set; }
        public string Executer { get; set; }
        public string Address { get; set; }
        public string Phone { get; set; }
        public string Port { get; set; }
        public string ZoneCode { get; set; }
        //审核标志，SQL中不加引号
        public int AuditFlag { get; set; }
    }
}
