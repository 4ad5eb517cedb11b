/*
 * Holds a page's title, keywords and description. Each value comes from the constructor argument
 * unless that argument is null, empty or whitespace, in which case the matching app setting is
 * used.
 */
namespace MailServer
{
    /// <summary>
    /// Meta属性封装
    /// </summary>
    public class MetaContentClass
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public MetaContentClass(string title = "", string keywords = "", string description = "")
        {
            // For example, new MetaContentClass("Inbox") keeps the title and fills keywords and
            // description from PageKeywords and PageDescription. If a needed app setting is
            // missing, ToString on null throws.
            this.Title = !string.IsNullOrWhiteSpace(title) ? title : System.Configuration.ConfigurationManager.AppSettings["PageTitle"].ToString();
            this.Keywords = !string.IsNullOrWhiteSpace(keywords) ? keywords : System.Configuration.ConfigurationManager.AppSettings["PageKeywords"].ToString();
            this.Description = !string.IsNullOrWhiteSpace(description) ? description : System.Configuration.ConfigurationManager.AppSettings["PageDescription"].ToString();
        }


        private string _title;
        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        private string _keywords;
        /// <summary>
        /// 关键字
        /// </summary>
        public string Keywords
        {
            get { return _keywords; }
            set { _keywords = value; }
        }

        private string _description;
        /// <summary>
        /// 描述
        /// </summary>
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }
    }
}
