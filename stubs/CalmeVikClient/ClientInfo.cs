// 替身：注册中心 Web 服务客户端（注册中心无法获得）。这是许可证服务器，替身从不签发注册码。
using System;

namespace CalmeVik.GBMMS.Register.CalmeVikClient
{
    public class ClientInfo
    {
        public string SoftType;
        public string Name;
        public string Title;
        public string Adress;
        public string MailNo;
        public string Phone;
        public string IdentityNo;
        public string ID;
        public string BookID;
        public VerifiState State;
        public DateTime ValidDate;
    }
}
