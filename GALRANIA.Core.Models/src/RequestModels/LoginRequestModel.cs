namespace GALRANIA.Core.Models.RequestModels
{
    /// <summary>
    /// Partner and customer credentials of GetUserFilteredSessionID; the element names are the
    /// property names.
    /// </summary>
    public class LoginRequestModel
    {
        public string PartnerUser { get; set; }
        public string PartnerPassword { get; set; }
        public string CustomerUser { get; set; }
        public string CustomerPassword { get; set; }
    }
}
