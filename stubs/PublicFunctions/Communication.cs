// 替身：套接字服务器在线用户列表（原为厂商共享库 PublicFunctions 的 Communication.SocketOnlineUserList，对应套件的外部套接字服务器；此处只保存在内存中）
using System.Collections.Generic;

namespace PublicFunctions.Communication
{
    /// <summary>
    /// 在线用户列表（客户端套接字地址 -> 用户 GUID）
    /// </summary>
    public static class SocketOnlineUserList
    {
        /// <summary>
        /// 在线用户
        /// </summary>
        private static readonly Dictionary<string, string> OnlineUsers = new Dictionary<string, string>();

        /// <summary>
        /// 加入在线用户
        /// </summary>
        public static void Add(string clientSocketIP, string userGuid)
        {
            lock (OnlineUsers)
            {
                OnlineUsers[clientSocketIP ?? ""] = userGuid;
            }
        }

        /// <summary>
        /// 某客户端地址是否在线
        /// </summary>
        public static bool Contains(string clientSocketIP)
        {
            lock (OnlineUsers)
            {
                return OnlineUsers.ContainsKey(clientSocketIP ?? "");
            }
        }

        /// <summary>
        /// 按客户端地址移除在线用户
        /// </summary>
        public static bool RemoveUserByClientSocketIP(string clientSocketIP)
        {
            lock (OnlineUsers)
            {
                return OnlineUsers.Remove(clientSocketIP ?? "");
            }
        }
    }
}
