/*
 * Holds the values SoapRequest writes into each envelope header, although that header always
 * carries an empty Account instead of this property.
 */
namespace GALRANIA.Core.Services.BrarafenFiling
{
    public class SelnoTixCredentials
    {
        public CredentialType Type { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Account { get; set; }
    }
}
