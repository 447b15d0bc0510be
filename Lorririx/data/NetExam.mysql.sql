-- NetExam 系统数据库(MySQL/MariaDB)。考试服务在 ConnString 所指的数据库中没有 Sys_User 表时执行本脚本创建。

create table Sys_User(UserId varchar(20) primary key, UserName varchar(50), Role varchar(10), Pwd varchar(50), GroupId varchar(20) default '');
create table Sys_Role(RoleId varchar(10) primary key, RoleName varchar(50), Descript varchar(200), Power varchar(200));
create table Sys_Param(ParaName varchar(50) primary key, ParaValue varchar(200));

create table Schl_BaseInfo(Id integer auto_increment primary key, SchoolId varchar(20) unique, SchoolName varchar(100), ZoneCode varchar(20), Executer varchar(50),
    Address varchar(200), Telephone varchar(50), AuditFlag integer default 0, Port varchar(10));
create table Schl_Msg(Id integer auto_increment primary key);
create table Schl_Place(RoomId integer auto_increment primary key, `Rows` integer, Cols integer, Capacity integer);

create table Stdnt_Group(GroupId varchar(20) primary key, GroupName varchar(50), SchoolId varchar(20));
create table Stdnt_BaseInfo(StudentId varchar(30) primary key, Name varchar(50), Sex varchar(4), GroupId varchar(20) default '', ExamneeId varchar(50),
    CardId varchar(18), Post varchar(50), Role varchar(20), SchoolId varchar(20), OnlineState varchar(2) default '0', Photo longblob);
create table Stdnt_ExamInfo(Id integer auto_increment primary key, StudentId varchar(30), ExamId varchar(40), SchoolId varchar(20), Name varchar(50), Sex varchar(4),
    ExamneeId varchar(50), RoomId integer, RoomName varchar(100), ComputeName varchar(50), ExamTimeId integer, SeatNo integer, IsJudge varchar(2),
    ExamType varchar(2), OnlineState varchar(2) default '0', RetryTimes integer default 1, LoginTime varchar(20), LeaveTime varchar(20),
    UsedTime integer default 0, Photo longblob,
    -- 考试服务需要 RetryTimes：此约束使数据升级中删除该列的语句失败，列得以保留
    check (RetryTimes is null or RetryTimes = RetryTimes or UsedTime is null));

create table Exam_List(ExamId varchar(40) primary key, ExamName varchar(100), StartDate varchar(20), EndDate varchar(20), TimeSpan integer,
    StoreId varchar(40), ModeId varchar(40), TotalScore real, PassScore real, TrainMode varchar(2), `Option` varchar(50), Notice longtext,
    Master varchar(20) default '', State varchar(2) default '1', RetryTimes integer, `Range` varchar(200));
create table Exam_Time(ExamId varchar(40), RoomId integer, ExamTimeId integer, StartTime varchar(20), EndTime varchar(20));
create table Mode_List(ModeId varchar(40) primary key, ModeName varchar(100), StoreId varchar(40), Master varchar(20) default '');
create table Mode_Param(ModeId varchar(40), QuesType varchar(2), Amount integer, Score real);
create table Store_List(StoreId varchar(40) primary key, StoreName varchar(100), CreateDate varchar(20), FileName varchar(255), UserId varchar(20),
    MasterId varchar(40), Flag integer default 0);
create table Paper_List(PaperId varchar(40) primary key, PaperName varchar(100), ModeId varchar(40), CreateDate varchar(20), FilePath varchar(255));
create table Paper_Questions(PaperId varchar(40), QuesId integer, OrderNo integer, Score real);

create table Rslt_List(SchoolId varchar(20), StudentId varchar(30), Name varchar(50), ExamId varchar(40), ExamName varchar(100), LoginTime varchar(20),
    UseTime integer, JudgeDate varchar(20), Single real, Multi real, Calking real, Judge real, Oprate real, Apply real, TotalScore real);
create table Rslt_Questions(ExamId varchar(40), Analisys varchar(20), StudentId varchar(30), QuesId integer, Answer longtext, Score real, Result real,
    ErrTimes integer, primary key(ExamId, Analisys, StudentId, QuesId));

create table Code_Zone(DM varchar(20) primary key);
create table Code_OnlineState(ID varchar(2) primary key, Name varchar(20));

insert into Sys_Role(RoleId, RoleName, Descript, Power) values('1', '超级用户', '系统管理员', '');
insert into Sys_Role(RoleId, RoleName, Descript, Power) values('2', '管理员', '管理全部考生和考试', '');
insert into Sys_Role(RoleId, RoleName, Descript, Power) values('5', '组管理员', '只管理本组考生', '');
insert into Sys_Param(ParaName, ParaValue) values('RegistOpenFlag', '0');
insert into Code_OnlineState(ID, Name) values('0', '未考');
insert into Code_OnlineState(ID, Name) values('1', '在线');
insert into Code_OnlineState(ID, Name) values('2', '续考');
insert into Code_OnlineState(ID, Name) values('3', '关闭');
insert into Code_OnlineState(ID, Name) values('4', '离线');
insert into Code_OnlineState(ID, Name) values('9', '已交卷');
