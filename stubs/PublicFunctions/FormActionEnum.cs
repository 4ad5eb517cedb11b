// 替身：请求数据来源枚举（原为厂商共享库 PublicFunctions 的 FormActionEnum）
namespace PublicFunctions
{
    /// <summary>
    /// 读取客户端数据的位置（Get = 查询字符串；Both、Request_Form_or_QueryString、搜索 = 先表单后查询字符串）
    /// </summary>
    public enum FormActionEnum
    {
        /// <summary>查询字符串</summary>
        QueryString,
        /// <summary>表单</summary>
        Form,
        /// <summary>先表单后查询字符串</summary>
        Both,
        /// <summary>查询字符串</summary>
        Get,
        /// <summary>查询字符串</summary>
        Request_QueryString,
        /// <summary>先表单后查询字符串</summary>
        Request_Form_or_QueryString,
        /// <summary>先表单后查询字符串</summary>
        搜索
    }
}
