// 替身：注册中心 Web 服务客户端（注册中心无法获得）。这是许可证服务器，替身从不签发注册码。
namespace CalmeVik.GBMMS.Register.CalmeVikClient
{
    public class CalmeVikServer
    {
        public Credentials CredentialsValue;

        /// <summary>
        /// 注册订购：记为未付费的预订，档案号为机器码
        /// </summary>
        public VerificationInfo RegBook(ClientInfo client)
        {
            return Unpaid(client.ID, client);
        }

        /// <summary>
        /// 在线激活：未付费，不签发注册码
        /// </summary>
        public VerificationInfo ActivateProduct(ClientInfo client)
        {
            return Unpaid(client.BookID, client);
        }

        private VerificationInfo Unpaid(string archivesID, ClientInfo client)
        {
            VerificationInfo info = new VerificationInfo();
            info.KeyCode = "";
            info.ArchivesID = archivesID;
            info.State = VerifiState.Book;
            info.ValidDate = client.ValidDate;
            return info;
        }
    }
}
