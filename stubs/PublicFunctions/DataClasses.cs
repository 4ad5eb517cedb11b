// 替身：通用数据映射与状态对象存储 CommonDataMappingClass、StateObjectClass（原为厂商共享库 PublicFunctions 的同名类）
using System;
using System.Collections.Generic;
using System.Data;
using PublicFunctions.DBHelper.RawDBHelper;

namespace PublicFunctions
{
    #region CommonDataMappingClass

    /// <summary>
    /// 通用数据映射（表 CommonDataMapping）
    /// </summary>
    public static class CommonDataMappingClass
    {
        /// <summary>
        /// 取某映射类型、映射键下的全部映射值
        /// </summary>
        public static List<string> Get(SqlDataFactory db, string mappingType, string mappingKey)
        {
            List<string> values = new List<string>();
            DataTable table = db.GetDataTable("select MappingValue from CommonDataMapping where MappingType=@MappingType and MappingKey=@MappingKey order by ID",
                new Dictionary<string, object> { { "@MappingType", mappingType }, { "@MappingKey", mappingKey } });
            foreach (DataRow row in table.Rows)
            {
                values.Add(row["MappingValue"] is DBNull ? "" : row["MappingValue"].ToString());
            }
            return values;
        }
    }

    #endregion

    #region StateObjectClass

    /// <summary>
    /// 状态对象存储（表 StateObject，对象以 JSON 保存）
    /// </summary>
    public static class StateObjectClass
    {
        /// <summary>
        /// 保存对象，返回其 ID
        /// </summary>
        public static long Set<T>(string keyName, T obj)
        {
            using (SqlDataFactory db = new SqlDataFactory(PublicSetting.RawDBHelper_ApplicationSetting_ConnectionStringKey))
            {
                bool saved = db.ExecuteSQLBool("insert into StateObject(KeyName,ObjectJSON,AddDate) values(@KeyName,@ObjectJSON,@AddDate)",
                    new Dictionary<string, object> { { "@KeyName", keyName }, { "@ObjectJSON", Serializer.SerializeJSON(obj) }, { "@AddDate", DateTime.Now } });
                return saved ? ConvertData.ConvertLong(db.GetCellFieldValue("ID", "select last_insert_rowid() as ID")) : 0;
            }
        }

        /// <summary>
        /// 读取对象：键名不符或不存在时返回默认值
        /// </summary>
        public static T Get<T>(long id, string keyName, bool deleteAfterRead)
        {
            using (SqlDataFactory db = new SqlDataFactory(PublicSetting.RawDBHelper_ApplicationSetting_ConnectionStringKey))
            {
                Dictionary<string, object> parameters = new Dictionary<string, object> { { "@ID", id } };
                Dictionary<string, string> row = db.GetCellRowDictionary("select KeyName,ObjectJSON from StateObject where ID=@ID", parameters, true);
                if (row.Count == 0 || row["KeyName"] != keyName)
                {
                    return default(T);
                }

                string errmsg;
                T obj = Serializer.DeSerializeJSON<T>(row["ObjectJSON"], out errmsg);
                if (deleteAfterRead)
                {
                    db.ExecuteSQLBool("delete from StateObject where ID=@ID", parameters);
                }
                return obj;
            }
        }
    }

    #endregion
}
