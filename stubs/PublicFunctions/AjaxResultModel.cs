// 替身：Ajax 返回结果模型（原为厂商共享库 PublicFunctions 的 AjaxResultModel）
using System.Web.Script.Serialization;

namespace PublicFunctions
{
    /// <summary>
    /// Ajax 请求的返回结果，ToString() 为其 JSON
    /// </summary>
    public class AjaxResultModel
    {
        #region 属性

        /// <summary>
        /// 是否成功
        /// </summary>
        public bool IsSuccess { get; set; }

        /// <summary>
        /// 返回结果
        /// </summary>
        public string Result { get; set; } = "";

        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorMsg { get; set; } = "";

        /// <summary>
        /// 客户端要执行的脚本
        /// </summary>
        public string Script { get; set; } = "";

        #endregion

        #region 方法

        /// <summary>
        /// 返回 JSON 字符串
        /// </summary>
        public override string ToString()
        {
            return new JavaScriptSerializer { MaxJsonLength = int.MaxValue }.Serialize(this);
        }

        #endregion
    }
}
