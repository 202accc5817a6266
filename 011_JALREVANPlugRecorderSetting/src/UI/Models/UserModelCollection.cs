/*
 * Root object of a user list file, holding the UserModel entries; UserModels starts out null.
 */
using System.Collections.Generic;
using JALREVAN.Common.Models.RecorderData;
using System.Xml.Serialization;

namespace JALREVAN.Plug.RecorderSetting.UI.Models
{
    public class UserModelCollection
    {
        public List<UserModel> UserModels { get; set; }
    }
}
