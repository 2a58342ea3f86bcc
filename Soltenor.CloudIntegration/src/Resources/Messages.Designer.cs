namespace Soltenor.CloudIntegration.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public class Messages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Soltenor.CloudIntegration.Resources.Messages", typeof(Messages).Assembly);
                }
                return resourceMan;
            }
        }
        
        public static global::System.Globalization.CultureInfo Culture { get; set; }
        
        public static string ProjectsFail => ResourceManager.GetString("ProjectsFail", Culture);
        
        public static string ProjectFail => ResourceManager.GetString("ProjectFail", Culture);
        
        public static string FileFails => ResourceManager.GetString("FileFails", Culture);
        
        public static string DownloadFails => ResourceManager.GetString("DownloadFails", Culture);
    }
}
