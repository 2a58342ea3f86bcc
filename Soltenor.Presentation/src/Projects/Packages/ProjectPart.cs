/*
 * Holds one package part: its URI, content type and raw bytes.
 */
namespace Soltenor.Presentation.Projects.Packages
{
    public class ProjectPart
    {
        public string Uri { get; set; }
        public string ContentType { get; set; }
        public byte[] Data { get; set; }
    }
}
