/*
 * Options for a file operation: two notification flags and cloud details. The parameterless
 * constructor turns both flags on, leaves IsCloud false and sets an empty CloudFile. The cloud
 * constructor chains to it, so the flags stay true, then sets IsCloud and replaces the CloudFile.
 */
using Soltenor.CloudIntegration;

namespace Soltenor.Core.Data.Files
{
    public class FileParameters
    {
        /// <summary>
        /// Default is one shared instance, and its public setters mean a change made through it is
        /// seen by every holder of Default.
        /// </summary>
        public static FileParameters Default = new FileParameters();

        public bool NeedNotifyChangedSettings { get; set; }

        public bool NeedNotifyFileListChanged { get; set; }

        public FileParameters()
        {
            NeedNotifyChangedSettings = true;
            NeedNotifyFileListChanged = true;
            CloudFile = new CloudFile();
        }

        public FileParameters(CloudType cloudType, CloudFile cloudFile) : this()
        {
            IsCloud = true;
            CloudType = cloudType;
            CloudFile = cloudFile;
        }

        public bool IsCloud { get; private set; }

        public CloudType CloudType { get; private set; }

        /// <summary>
        /// Используется для сохранения файла в облаке
        /// </summary>
        public CloudFile CloudFile { get; private set; }
    }
}
