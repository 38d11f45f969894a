namespace TemplateApp.Models
{
    /// <summary>
    /// Moves the card signed in on a device to ProgramID, with the member's cell phone.
    /// </summary>
    public class PostgreSQLMobileDeviceUser
    {
        public string DeviceId { get; set; }
        public string CardNumber { get; set; }
        public string PhoneCell { get; set; }
        public int ProgramID { get; set; }
    }

    /// <summary>
    /// The device and the reward card and last name signed in on it.
    /// </summary>
    public class DeviceUserInfoModel
    {
        public int CompanyId { get; set; }
        public string DeviceId { get; set; }
        public string UserRewardCard { get; set; }
        public string UserLastName { get; set; }
    }
}
