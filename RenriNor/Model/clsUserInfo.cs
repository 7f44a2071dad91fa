/*
 * Maps userInfo rows (name, password, key). clsUserInfo adds a ConfirmPassword value that is not
 * declared on the table class.
 */
using Dapper.Contrib.Extensions;

namespace RenriNor.Model
{
    [Table("userInfo")]
    public class BaseUserInfo: BaseDataModel
    {
        public long ID { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string UserKey { get; set; }
    }

    public class clsUserInfo : BaseUserInfo
    {
        public string ConfirmPassword { get; set; }
    }
}
