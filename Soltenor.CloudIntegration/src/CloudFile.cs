/*
 * Holds one remote file entry for listing and selection: its id, name, project, languages, folder
 * and workflow step. Two of the constructors turn a null language into an empty string and replace
 * underscores with hyphens. NameWithLanguages builds a display label from these fields. IsSelected
 * raises PropertyChanged only when its value actually changes, so bound views update.
 */
using System;
using System.ComponentModel;

namespace Soltenor.CloudIntegration
{
    public class CloudFile : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string Id { get; set; }
        public string Name { get; set; }
        
        public CloudProjectIdentifier ProjectIdentifier { get; set; }

        public string SourceLang { get; set; }
        public string TargetLang { get; set; }
        public string FolderPath { get; set; }

        /// <summary>
        /// Workflow step name for this specific job/part (e.g., "Linguistic QA", "Proofreading")
        /// </summary>
        public string WorkflowStepName { get; set; }

        /// <summary>
        /// Example: WorkflowStepName "Proofreading", Name "a.docx", SourceLang "en-US" and
        /// TargetLang "de-DE" give "[Proofreading] a.docx.  [en-US - de-DE]". A null or empty step
        /// name drops the bracketed prefix.
        /// </summary>
        public string NameWithLanguages 
        {
            get
            {
                if (!string.IsNullOrEmpty(WorkflowStepName))
                {
                    return string.Format("[{0}] {1}.  [{2} - {3}]", WorkflowStepName, Name, SourceLang, TargetLang);
                }
                return string.Format("{0}.  [{1} - {2}]", Name, SourceLang, TargetLang);
            }
        }

        bool _isSelected;
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // The equality check stops repeated assignments of the same value from raising
                // PropertyChanged.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected)));
                }
            }
        }

        /// <summary>
        /// for Memsource Cloud or Transifex Cloud
        /// </summary>
        public CloudFile()
        {
            // Every file built here, including through the five-argument constructor that chains
            // to this one, starts with a non-null ProjectIdentifier.
            ProjectIdentifier = new CloudProjectIdentifier();
        }

        /// <summary>
        /// for Memsource Cloud or Transifex Cloud
        /// </summary>
        /// <param name="name"></param>
        /// <param name="id"></param>
        /// <param name="sourceLanguage"></param>
        /// <param name="targetLanguage"></param>
        /// <param name="folderPath"></param>
        public CloudFile(string name, string id, string sourceLanguage, string targetLanguage, string folderPath = null) : this()
        {
            Name = name;
            Id = id;
            // "en_US" becomes "en-US". A null language becomes an empty string, so Replace is
            // never called on null.
            SourceLang = (sourceLanguage ?? string.Empty).Replace("_", "-");
            TargetLang = (targetLanguage ?? string.Empty).Replace("_", "-");
            FolderPath = folderPath;
        }

        /// <summary>
        /// Crowdin cloud only
        /// </summary>
        /// <param name="name"></param>
        /// <param name="projectIdentifier"></param>
        /// <param name="id"></param>
        /// <param name="targetLang"></param>
        /// <param name="sourceLanguage"></param>
        public CloudFile(string name, CloudProjectIdentifier projectIdentifier, string id, string targetLang, string sourceLanguage = null)
        {
            // This constructor does not chain to this(), so ProjectIdentifier is whatever the
            // caller passes, possibly null, and FolderPath stays null.
            Name = name;
            ProjectIdentifier = projectIdentifier;
            Id = id;
            SourceLang = (sourceLanguage ?? string.Empty).Replace("_", "-");
            TargetLang = (targetLang ?? string.Empty).Replace("_", "-");
        }
    }
}
