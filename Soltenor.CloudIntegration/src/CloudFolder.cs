/*
 * Named folder node with a full path and its own observable file list. Both constructors create
 * that list, so it starts empty rather than null.
 */
using System.Collections.ObjectModel;

namespace Soltenor.CloudIntegration
{
    public class CloudFolder
    {
        public string Name { get; set; }

        public string FullPath { get; set; }

        public ObservableCollection<CloudFile> CloudFiles { get; set; }

        public CloudFolder()
        {
            CloudFiles = new ObservableCollection<CloudFile>();
        }

        public CloudFolder(string name, string fullPath) : this()
        {
            Name = name;
            FullPath = fullPath;
        }
    }
}
