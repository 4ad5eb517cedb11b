// 替身：配置文件 appSettings 写入（原为厂商共享库 PublicFunctions 的 WebConfigManager）
using System;
using System.IO;
using System.Xml;

namespace PublicFunctions
{
    /// <summary>
    /// 修改配置文件
    /// </summary>
    public static class WebConfigManager
    {
        /// <summary>
        /// 设置（没有时新增）配置文件 configuration/appSettings 中的一项
        /// </summary>
        /// <param name="configPath">配置文件路径</param>
        /// <param name="key">键</param>
        /// <param name="value">值</param>
        /// <param name="errorMsg">失败原因</param>
        public static bool SetAppSettings(string configPath, string key, string value, out string errorMsg)
        {
            errorMsg = "";
            try
            {
                XmlDocument document = new XmlDocument { PreserveWhitespace = true };
                document.Load(configPath);

                XmlElement configuration = document.DocumentElement;
                if (configuration == null || configuration.LocalName != "configuration")
                {
                    errorMsg = "配置文件缺少 configuration 节点！";
                    return false;
                }

                XmlElement appSettings = FindChild(configuration, "appSettings", null, null);
                if (appSettings == null)
                {
                    appSettings = document.CreateElement("appSettings", configuration.NamespaceURI);
                    configuration.PrependChild(appSettings);
                }

                XmlElement item = FindChild(appSettings, "add", "key", key);
                if (item == null)
                {
                    item = document.CreateElement("add", appSettings.NamespaceURI);
                    item.SetAttribute("key", key);
                    appSettings.AppendChild(item);
                }
                item.SetAttribute("value", value ?? "");

                // 先存为同目录的临时文件再整体替换：站点在配置变动时会重启，直接覆盖可能只写一半
                string tempPath = configPath + ".tmp";
                document.Save(tempPath);
                File.Replace(tempPath, configPath, null);
                return true;
            }
            catch (Exception ex)
            {
                errorMsg = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// 查找子元素（可按属性值匹配）
        /// </summary>
        private static XmlElement FindChild(XmlElement parent, string localName, string attributeName, string attributeValue)
        {
            foreach (XmlNode node in parent.ChildNodes)
            {
                XmlElement element = node as XmlElement;
                if (element != null && element.LocalName == localName
                    && (attributeName == null || element.GetAttribute(attributeName) == attributeValue))
                {
                    return element;
                }
            }
            return null;
        }
    }
}
