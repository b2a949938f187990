// 替身：注册中心 Web 服务客户端（注册中心无法获得）。这是许可证服务器，替身从不签发注册码。
namespace CalmeVik.GBMMS.Register.CalmeVikClient
{
    public class Credentials
    {
        public string AccountID;
        public string PIN;
    }
}
