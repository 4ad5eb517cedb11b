/*
 * Plain data holder for one sent-mail record. Every property wraps a private field with no checks
 * or side effects, so values go in and come out unchanged. On a new instance the value-type
 * members hold their defaults: false for the flags, 0 for the numbers, Guid.Empty for the
 * non-nullable GUIDs and DateTime.MinValue for Date. The string members, the nullable dates and
 * RelatedMailGuid start as null. The type does not tie any flag to its matching date or limit any
 * count.
 */
using System;

namespace MailServer
{
	/// <summary>
	/// Sent 数据实体类
	/// </summary>
    public class Sent
    {
		#region 属性变量
		
		#region 属性
		
        /// <summary>
        /// Nullable, so a record can hold no approval date at all; nothing here keeps it in step
        /// with IsApproved.
        /// </summary>
        private System.Nullable<System.DateTime> _ApproveDate;
        /// <summary>
        /// 审批日期
        /// </summary>
        public System.Nullable<System.DateTime> ApproveDate
        {
            set { _ApproveDate = value; }
            get { return _ApproveDate; }
        }

        /// <summary>
        /// Held as a string rather than a Guid, so it accepts any text or null, unlike UserGuid.
        /// </summary>
        private string _ApproveUserGuid;
        /// <summary>
        /// 审批人员GUID
        /// </summary>
        public string ApproveUserGuid
        {
            set { _ApproveUserGuid = value; }
            get { return _ApproveUserGuid; }
        }

        private string _ApproveUserName;
        /// <summary>
        /// 审批人员
        /// </summary>
        public string ApproveUserName
        {
            set { _ApproveUserName = value; }
            get { return _ApproveUserName; }
        }

        /// <summary>
        /// All attachments share one string; this type sets no format for separating them.
        /// </summary>
        private string _Attachments;
        /// <summary>
        /// 附件列表
        /// </summary>
        public string Attachments
        {
            set { _Attachments = value; }
            get { return _Attachments; }
        }

        /// <summary>
        /// BCC, like CC and MailTo, is a single string, so several recipients must be encoded into
        /// that one value.
        /// </summary>
        private string _BCC;
        /// <summary>
        /// 密送
        /// </summary>
        public string BCC
        {
            set { _BCC = value; }
            get { return _BCC; }
        }

        private string _Body;
        /// <summary>
        /// 邮件内容
        /// </summary>
        public string Body
        {
            set { _Body = value; }
            get { return _Body; }
        }

        private string _CC;
        /// <summary>
        /// 抄送
        /// </summary>
        public string CC
        {
            set { _CC = value; }
            get { return _CC; }
        }

        /// <summary>
        /// Held as a string, so no GUID format is enforced on it.
        /// </summary>
        private string _gyslxr;
        /// <summary>
        /// 关联供应商联系人GUID
        /// </summary>
        public string gyslxr
        {
            set { _gyslxr = value; }
            get { return _gyslxr; }
        }

        private string _Charset;
        /// <summary>
        /// 编码方式
        /// </summary>
        public string Charset
        {
            set { _Charset = value; }
            get { return _Charset; }
        }

        /// <summary>
        /// Not nullable, so an unset Date reads as DateTime.MinValue rather than null.
        /// </summary>
        private DateTime _Date;
        /// <summary>
        /// 发送时间
        /// </summary>
        public DateTime Date
        {
            set { _Date = value; }
            get { return _Date; }
        }

        /// <summary>
        /// Nullable and independent of IsDelivery; either can be set without the other.
        /// </summary>
        private System.Nullable<System.DateTime> _DeliveryDate;
        /// <summary>
        /// 分发日期
        /// </summary>
        public System.Nullable<System.DateTime> DeliveryDate
        {
            set { _DeliveryDate = value; }
            get { return _DeliveryDate; }
        }

        private string _Folder;
        /// <summary>
        /// 文件夹
        /// </summary>
        public string Folder
        {
            set { _Folder = value; }
            get { return _Folder; }
        }

        private string _FromAddress;
        /// <summary>
        /// 发送者地址
        /// </summary>
        public string FromAddress
        {
            set { _FromAddress = value; }
            get { return _FromAddress; }
        }

        private string _HTMLBody;
        /// <summary>
        /// Html邮件内容
        /// </summary>
        public string HTMLBody
        {
            set { _HTMLBody = value; }
            get { return _HTMLBody; }
        }

        /// <summary>
        /// A long, so it accepts identifiers beyond the int range of the account and domain IDs.
        /// </summary>
        private long _ID;
        /// <summary>
        /// 自动编号
        /// </summary>
        public long ID
        {
            set { _ID = value; }
            get { return _ID; }
        }

        /// <summary>
        /// Reads Guid.Empty until assigned.
        /// </summary>
        private Guid _InternalMailServerMessageUniqueKey;
        /// <summary>
        /// 邮件服务器邮件唯一编码
        /// </summary>
        public Guid InternalMailServerMessageUniqueKey
        {
            set { _InternalMailServerMessageUniqueKey = value; }
            get { return _InternalMailServerMessageUniqueKey; }
        }

        /// <summary>
        /// Like the other bool flags below, this is false on a new instance until set.
        /// </summary>
        private bool _IsApproved;
        /// <summary>
        /// 是否审批
        /// </summary>
        public bool IsApproved
        {
            set { _IsApproved = value; }
            get { return _IsApproved; }
        }

        private bool _IsDelivery;
        /// <summary>
        /// 是否分发邮件
        /// </summary>
        public bool IsDelivery
        {
            set { _IsDelivery = value; }
            get { return _IsDelivery; }
        }

        private bool _IsForward;
        /// <summary>
        /// 是否转发
        /// </summary>
        public bool IsForward
        {
            set { _IsForward = value; }
            get { return _IsForward; }
        }

        private bool _IsNew;
        /// <summary>
        /// 是否新邮件
        /// </summary>
        public bool IsNew
        {
            set { _IsNew = value; }
            get { return _IsNew; }
        }

        private bool _IsRead;
        /// <summary>
        /// 是否阅读
        /// </summary>
        public bool IsRead
        {
            set { _IsRead = value; }
            get { return _IsRead; }
        }

        private bool _IsReply;
        /// <summary>
        /// 是否回复
        /// </summary>
        public bool IsReply
        {
            set { _IsReply = value; }
            get { return _IsReply; }
        }

        private bool _IsValid;
        /// <summary>
        /// 是否有效
        /// </summary>
        public bool IsValid
        {
            set { _IsValid = value; }
            get { return _IsValid; }
        }

        /// <summary>
        /// Stays null until a value is assigned.
        /// </summary>
        private System.Nullable<System.DateTime> _LastReadDate;
        /// <summary>
        /// 最后阅读时间
        /// </summary>
        public System.Nullable<System.DateTime> LastReadDate
        {
            set { _LastReadDate = value; }
            get { return _LastReadDate; }
        }

        private string _MailFrom;
        /// <summary>
        /// 发件人
        /// </summary>
        public string MailFrom
        {
            set { _MailFrom = value; }
            get { return _MailFrom; }
        }

        /// <summary>
        /// A Guid here, while the print and read pages pass the mail GUID around as a string.
        /// </summary>
        private Guid _MailGuid;
        /// <summary>
        /// 邮件GUID
        /// </summary>
        public Guid MailGuid
        {
            set { _MailGuid = value; }
            get { return _MailGuid; }
        }

        /// <summary>
        /// This and MailServerDomainID are ints and read 0 until assigned.
        /// </summary>
        private int _MailServerAccountID;
        /// <summary>
        /// 邮箱ID
        /// </summary>
        public int MailServerAccountID
        {
            set { _MailServerAccountID = value; }
            get { return _MailServerAccountID; }
        }

        private int _MailServerDomainID;
        /// <summary>
        /// 域名ID
        /// </summary>
        public int MailServerDomainID
        {
            set { _MailServerDomainID = value; }
            get { return _MailServerDomainID; }
        }

        private string _MailTo;
        /// <summary>
        /// 收件人邮箱地址
        /// </summary>
        public string MailTo
        {
            set { _MailTo = value; }
            get { return _MailTo; }
        }

        private string _MailToName;
        /// <summary>
        /// 收件人名称
        /// </summary>
        public string MailToName
        {
            set { _MailToName = value; }
            get { return _MailToName; }
        }

        private string _MIMEHeader;
        /// <summary>
        /// MIME邮件头
        /// </summary>
        public string MIMEHeader
        {
            set { _MIMEHeader = value; }
            get { return _MIMEHeader; }
        }

        /// <summary>
        /// Kept as one string, so this type neither parses nor validates whatever dictionary it
        /// carries.
        /// </summary>
        private string _ReadDateDictionary;
        /// <summary>
        /// 邮件阅读字典
        /// </summary>
        public string ReadDateDictionary
        {
            set { _ReadDateDictionary = value; }
            get { return _ReadDateDictionary; }
        }

        /// <summary>
        /// Nullable, so "no related mail" (null) stays distinct from Guid.Empty.
        /// </summary>
        private Guid? _RelatedMailGuid;
        /// <summary>
        /// 关联邮件GUID
        /// </summary>
        public Guid? RelatedMailGuid
        {
            set { _RelatedMailGuid = value; }
            get { return _RelatedMailGuid; }
        }

        /// <summary>
        /// An int, with a maximum of 2,147,483,647; the unit is not fixed by this type.
        /// </summary>
        private int _Size;
        /// <summary>
        /// 邮件大小
        /// </summary>
        public int Size
        {
            set { _Size = value; }
            get { return _Size; }
        }

        private string _Subject;
        /// <summary>
        /// 邮件主题
        /// </summary>
        public string Subject
        {
            set { _Subject = value; }
            get { return _Subject; }
        }

        /// <summary>
        /// A short, with a maximum of 32,767; in an unchecked context, incrementing past that wraps
        /// to -32,768.
        /// </summary>
        private short _TrySendTimes;
        /// <summary>
        /// 尝试发送次数
        /// </summary>
        public short TrySendTimes
        {
            set { _TrySendTimes = value; }
            get { return _TrySendTimes; }
        }

        /// <summary>
        /// A real Guid, unlike the string-typed ApproveUserGuid.
        /// </summary>
        private Guid _UserGuid;
        /// <summary>
        /// 用户GUID
        /// </summary>
        public Guid UserGuid
        {
            set { _UserGuid = value; }
            get { return _UserGuid; }
        }


		#endregion
		
		#endregion 属性变量
	}
}
