/*
 * Project entry that groups files and folders for a tree view, together with languages, workflow
 * steps and cached job parts. Every constructor creates the identifier and both observable
 * collections. The two- and three-argument forms copy the name into both Name and
 * ProjectIdentifier.Name, and the three-argument form also sets the key. Children yields the
 * folders first and then the files when any folder exists; otherwise it yields the file collection
 * itself.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Soltenor.CloudIntegration.Results;

namespace Soltenor.CloudIntegration
{
    public class CloudProject
    {
        public CloudProjectIdentifier ProjectIdentifier { get; set; }

        public string Name { get; set; }

        public string SourceLanguage { get; set; }

        public string[] TargetLanguages { get; set; }

        public bool IsAssignedProject { get; set; }

        /// <summary>
        /// List of workflow steps
        /// </summary>
        public List<CloudWorkflowStep> WorkflowSteps { get; set; }

        /// <summary>
        /// Cached jobs data.
        /// </summary>
        internal List<MemsourceJobPart> CachedAllJobs { get; set; }

        public ObservableCollection<CloudFile> CloudFiles { get; set; }

        public ObservableCollection<CloudFolder> CloudFolders { get; set; }

        public bool HasFolders => CloudFolders != null && CloudFolders.Count > 0;

        /// <summary>
        /// With two folders and three files, Children enumerates the two folders followed by the
        /// three files. Casting both to object lets the two types be joined into one sequence.
        /// </summary>
        public IEnumerable Children => HasFolders ? CloudFolders.Cast<object>().Concat(CloudFiles.Cast<object>()) : CloudFiles;

        public CloudProject() 
        {
            ProjectIdentifier = new CloudProjectIdentifier();
            CloudFiles = new ObservableCollection<CloudFile>();
            CloudFolders = new ObservableCollection<CloudFolder>();
        }

        /// <summary>
        /// for Memsource Cloud
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        public CloudProject(string id, string name) : this()
        {
            ProjectIdentifier.Id = id;
            ProjectIdentifier.Name = name;
            Name = name;
        }

        /// <summary>
        /// for Crowdin Cloud
        /// </summary>
        /// <param name="id"></param>
        /// <param name="key"></param>
        /// <param name="name"></param>
        public CloudProject(string id, string key, string name) : this()
        {
            ProjectIdentifier.Id = id;
            ProjectIdentifier.Key = key;
            ProjectIdentifier.Name = name;
            Name = name;
        }
    }
}
