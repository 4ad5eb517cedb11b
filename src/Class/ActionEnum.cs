/*
 * Names the user-account actions, with None meaning no action.
 */
using PublicFunctions;

namespace MailServer.Class
{
    #region 动作枚举类()
    public enum ActionEnum
    {
        None,
        AddUser,//新增用户
        ChangePassword,//变更密码
        DeleteUser//删除用户
    }
    #endregion
}
