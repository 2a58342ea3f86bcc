/*
 * Plain holder for a project's id, key and display name.
 */
namespace Soltenor.CloudIntegration
{
    public class CloudProjectIdentifier
    {
        public string Id { get; set; }
        public string Key { get; set; }
        public string Name { get; set; }
    }
}
