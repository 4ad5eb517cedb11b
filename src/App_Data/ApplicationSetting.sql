-- 邮件中心应用数据库结构（SQLite）
-- 文本列 COLLATE NOCASE（与 SQL Server 的比较方式一致）；标志列声明为 bit，写入 'true'/'false'；日期列声明为 text，写入 yyyy-MM-dd HH:mm:ss

CREATE TABLE IF NOT EXISTS MailServerDomain (
    ID integer PRIMARY KEY AUTOINCREMENT,
    DomainName text COLLATE NOCASE
);

CREATE TABLE IF NOT EXISTS UserMailServerAccountMapping (
    ID integer PRIMARY KEY AUTOINCREMENT,
    UserGuid text COLLATE NOCASE,
    Name text COLLATE NOCASE,
    MailServerAccountName text COLLATE NOCASE,
    Password text COLLATE NOCASE,
    MailServerDomainID int DEFAULT 0,
    MailServerAccountID int DEFAULT 0,
    IsValid bit DEFAULT 'false'
);

CREATE TABLE IF NOT EXISTS MailServerAccount (
    ID integer PRIMARY KEY AUTOINCREMENT,
    DomainID int,
    UserGuid text COLLATE NOCASE,
    Name text COLLATE NOCASE,
    AccountName text COLLATE NOCASE,
    Password text COLLATE NOCASE
);

CREATE TABLE IF NOT EXISTS Inbox (
    ID integer PRIMARY KEY AUTOINCREMENT,
    MailGuid text COLLATE NOCASE,
    UserGuid text COLLATE NOCASE,
    MailServerMessageID int,
    MailServerAccountID int,
    MailServerDomainID int,
    InternalMailServerMessageUniqueKey text COLLATE NOCASE,
    RelatedMailGuid text COLLATE NOCASE,
    Folder text COLLATE NOCASE,
    MailFrom text COLLATE NOCASE,
    FromAddress text COLLATE NOCASE,
    MailTo text COLLATE NOCASE,
    MailToName text COLLATE NOCASE,
    CC text COLLATE NOCASE,
    BCC text COLLATE NOCASE,
    Subject text COLLATE NOCASE,
    Body text COLLATE NOCASE,
    HTMLBody text COLLATE NOCASE,
    MIMEHeader text COLLATE NOCASE,
    Charset text COLLATE NOCASE,
    Attachments text COLLATE NOCASE,
    Size int DEFAULT 0,
    Date text,
    IsNew bit DEFAULT 'true',
    IsRead bit DEFAULT 'false',
    IsReply bit DEFAULT 'false',
    IsForward bit DEFAULT 'false',
    IsStar bit DEFAULT 'false',
    IsValid bit DEFAULT 'true',
    IsApproved bit DEFAULT 'true',
    IsDelivery bit DEFAULT 'true',
    ApproveDate text,
    ApproveUserGuid text COLLATE NOCASE,
    ApproveUserName text COLLATE NOCASE,
    DeliveryDate text,
    LastReadDate text,
    ReadDateDictionary text COLLATE NOCASE,
    TrySendTimes int DEFAULT 0,
    gyslxr text COLLATE NOCASE
);

CREATE TABLE IF NOT EXISTS Sent (
    ID integer PRIMARY KEY AUTOINCREMENT,
    MailGuid text COLLATE NOCASE,
    UserGuid text COLLATE NOCASE,
    MailServerMessageID int,
    MailServerAccountID int,
    MailServerDomainID int,
    InternalMailServerMessageUniqueKey text COLLATE NOCASE,
    RelatedMailGuid text COLLATE NOCASE,
    Folder text COLLATE NOCASE,
    MailFrom text COLLATE NOCASE,
    FromAddress text COLLATE NOCASE,
    MailTo text COLLATE NOCASE,
    MailToName text COLLATE NOCASE,
    CC text COLLATE NOCASE,
    BCC text COLLATE NOCASE,
    Subject text COLLATE NOCASE,
    Body text COLLATE NOCASE,
    HTMLBody text COLLATE NOCASE,
    MIMEHeader text COLLATE NOCASE,
    Charset text COLLATE NOCASE,
    Attachments text COLLATE NOCASE,
    Size int DEFAULT 0,
    Date text,
    IsNew bit DEFAULT 'false',
    IsRead bit DEFAULT 'true',
    IsReply bit DEFAULT 'false',
    IsForward bit DEFAULT 'false',
    IsStar bit DEFAULT 'false',
    IsValid bit DEFAULT 'true',
    IsApproved bit DEFAULT 'true',
    IsDelivery bit DEFAULT 'false',
    ApproveDate text,
    ApproveUserGuid text COLLATE NOCASE,
    ApproveUserName text COLLATE NOCASE,
    DeliveryDate text,
    LastReadDate text,
    ReadDateDictionary text COLLATE NOCASE,
    TrySendTimes int DEFAULT 0,
    gyslxr text COLLATE NOCASE
);

CREATE TABLE IF NOT EXISTS MailFolderList (
    ID integer PRIMARY KEY AUTOINCREMENT,
    UserGuid text COLLATE NOCASE,
    FolderName text COLLATE NOCASE
);

CREATE TABLE IF NOT EXISTS MailTagNameList (
    ID integer PRIMARY KEY AUTOINCREMENT,
    UserGuid text COLLATE NOCASE,
    TagName text COLLATE NOCASE
);

CREATE TABLE IF NOT EXISTS MailTagList (
    ID integer PRIMARY KEY AUTOINCREMENT,
    UserGuid text COLLATE NOCASE,
    MailGuid text COLLATE NOCASE,
    TagName text COLLATE NOCASE
);

CREATE TABLE IF NOT EXISTS MailContact (
    ID integer PRIMARY KEY AUTOINCREMENT,
    UserGuid text COLLATE NOCASE,
    Name text COLLATE NOCASE,
    EmailAddress text COLLATE NOCASE,
    Mobile text COLLATE NOCASE,
    Company text COLLATE NOCASE,
    Remark text COLLATE NOCASE
);

CREATE TABLE IF NOT EXISTS MailContactCategory (
    ID integer PRIMARY KEY AUTOINCREMENT,
    UserGuid text COLLATE NOCASE,
    CategoryName text COLLATE NOCASE,
    IsPublic bit DEFAULT 'false'
);

CREATE TABLE IF NOT EXISTS MailContactCategoryMapping (
    ID integer PRIMARY KEY AUTOINCREMENT,
    MailContactID int,
    MailContactCategoryID int
);

CREATE TABLE IF NOT EXISTS MailUserSetting (
    ID integer PRIMARY KEY AUTOINCREMENT,
    UserGuid text COLLATE NOCASE,
    Signature text COLLATE NOCASE
);

CREATE TABLE IF NOT EXISTS MailSpamReport (
    ID integer PRIMARY KEY AUTOINCREMENT,
    UserGuid text COLLATE NOCASE,
    MailGuid text COLLATE NOCASE,
    FromAddress text COLLATE NOCASE,
    ReportDate text
);

CREATE TABLE IF NOT EXISTS MailTimingSetting (
    ID integer PRIMARY KEY AUTOINCREMENT,
    UserGuid text COLLATE NOCASE,
    TimeZone text COLLATE NOCASE,
    TimeZoneID text COLLATE NOCASE,
    SendTime text,
    收件人 text COLLATE NOCASE,
    抄送人 text COLLATE NOCASE,
    密送人 text COLLATE NOCASE,
    主题 text COLLATE NOCASE,
    邮件是否公开 text COLLATE NOCASE,
    邮件内容 text COLLATE NOCASE,
    跟进ID text COLLATE NOCASE,
    IsStart bit DEFAULT 'false',
    AddDate text
);

CREATE TABLE IF NOT EXISTS AllFilesAttachment (
    attachmentid integer PRIMARY KEY AUTOINCREMENT,
    SubSystemCode text COLLATE NOCASE,
    TableName text COLLATE NOCASE,
    BusinessKey text COLLATE NOCASE,
    fileurl text COLLATE NOCASE,
    oldfilename text COLLATE NOCASE,
    Initiateuserguid text COLLATE NOCASE,
    Initiateusername text COLLATE NOCASE,
    uploadtime text,
    filesize int DEFAULT 0,
    downloadtimes int DEFAULT 0
);

CREATE TABLE IF NOT EXISTS StateObject (
    ID integer PRIMARY KEY AUTOINCREMENT,
    KeyName text COLLATE NOCASE,
    ObjectJSON text,
    AddDate text
);

CREATE TABLE IF NOT EXISTS SystemLog (
    ID integer PRIMARY KEY AUTOINCREMENT,
    SubSystemCode text COLLATE NOCASE,
    SystemLogType text COLLATE NOCASE,
    UserName text COLLATE NOCASE,
    IsSuccess bit,
    LogDescription text COLLATE NOCASE,
    IPAddress text COLLATE NOCASE,
    LogDate text
);

CREATE TABLE IF NOT EXISTS SystemDictionary (
    ID integer PRIMARY KEY AUTOINCREMENT,
    Category text COLLATE NOCASE,
    Code text COLLATE NOCASE,
    Text text COLLATE NOCASE
);

CREATE TABLE IF NOT EXISTS CommonDataMapping (
    ID integer PRIMARY KEY AUTOINCREMENT,
    MappingType text COLLATE NOCASE,
    MappingKey text COLLATE NOCASE,
    MappingValue text COLLATE NOCASE
);
