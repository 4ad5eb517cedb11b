-- 替身：CRM 数据库中本系统读取的表（原为 SQL Server 上的 CRM 库，此处以 SQLite 只读打开）

CREATE TABLE IF NOT EXISTS 客户 (
    ID integer PRIMARY KEY AUTOINCREMENT,
    CustomerID int,
    客户名称 text COLLATE NOCASE
);

CREATE TABLE IF NOT EXISTS 跟进记录 (
    ID integer PRIMARY KEY AUTOINCREMENT,
    来源 text COLLATE NOCASE,
    来源ID text COLLATE NOCASE,
    类型 text COLLATE NOCASE,
    邮件主题 text COLLATE NOCASE,
    收件人 text COLLATE NOCASE,
    AddDate text
);
