/*
 * Lists the two user roles, each with an explicit value.
 */
namespace GALTANEX.DeviceService.Model.Authority
{
    public enum UserType
    {
        /// <summary>
        /// Value 0, so a default-initialized UserType is Admin.
        /// </summary>
        Admin = 0,

        User = 1
    }
}
