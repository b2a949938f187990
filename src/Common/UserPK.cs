/*
 * Carries the registrant and validation fields together in activation files; [Serializable] lets
 * BinaryFormatter write it, so renaming or retyping fields breaks reading existing files.
 */
using System;

namespace CalmeVik.GBMMS.Common
{
    /// <summary>
    /// 激活文件（*.RCK）的内容
    /// </summary>
    [Serializable]
    public class UserPK
    {
        public string User;
        public string Drugstore;
        public string Address;
        public string MailCode;
        public string Phone;
        public string IdentityNo;
        public string Code;
        public string ArchivesID;
        public string State;
        public string ValidDate;
    }
}
