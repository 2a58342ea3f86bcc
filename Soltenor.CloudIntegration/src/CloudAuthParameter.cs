namespace Soltenor.CloudIntegration
{
    /// <summary>
    /// What a user signs in to a cloud platform with; each provider reads the fields its platform needs.
    /// </summary>
    public class CloudAuthParameter
    {
        public string UserName { get; set; }

        public string Password { get; set; }

        public string AccountKey { get; set; }

        public string OrganizationDomain { get; set; }

        public string Server { get; set; }

        public bool PreferApiTokenAuth { get; set; }

        public string ApiToken { get; set; }
    }
}
