// 替身：注册中心 Web 服务客户端（注册中心无法获得）。这是许可证服务器，替身从不签发注册码。
using System;

namespace CalmeVik.GBMMS.Register.CalmeVikClient
{
    public class VerificationInfo
    {
        public string KeyCode;
        public string ArchivesID;
        public VerifiState State;
        public DateTime ValidDate;
        public int Alike;
    }
}
