// 替身：圆角按钮（原为厂商共享库 PublicFunctions 的 Button.RoundButton 与 Button.RoundButtonTypeEnum）
using System.Web;

namespace PublicFunctions.Button
{
    #region RoundButtonTypeEnum

    /// <summary>
    /// 按钮类型（决定样式类名）
    /// </summary>
    public enum RoundButtonTypeEnum
    {
        返回,
        ActiveButton,
        打印,
        关闭,
        Print,
        Cancel,
        新建,
        保存,
        删除,
        编辑,
        发送,
        回复,
        转发,
        搜索,
        普通
    }

    #endregion

    #region RoundButton

    /// <summary>
    /// 圆角按钮
    /// </summary>
    public class RoundButton
    {
        /// <summary>
        /// 按钮类型
        /// </summary>
        private readonly RoundButtonTypeEnum buttonType;

        /// <summary>
        /// 创建按钮
        /// </summary>
        /// <param name="buttonType">按钮类型</param>
        /// <param name="index">序号</param>
        public RoundButton(RoundButtonTypeEnum buttonType, int index = 0)
        {
            this.buttonType = buttonType;
        }

        /// <summary>
        /// 按钮文字
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// 点击时的地址或脚本（javascript:...）
        /// </summary>
        public string ClickEventSetting { get; set; }

        /// <summary>
        /// 输出按钮 HTML
        /// </summary>
        public string ToHTML()
        {
            return "<a class=\"RoundButton RoundButton_" + buttonType + "\" href=\"" + HttpUtility.HtmlAttributeEncode(ClickEventSetting ?? "") + "\">"
                + HttpUtility.HtmlEncode(Text ?? "") + "</a>";
        }
    }

    #endregion
}
