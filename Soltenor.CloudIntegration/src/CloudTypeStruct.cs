/*
 * Maps each cloud type to its display name.
 */
using System.Collections.Generic;

namespace Soltenor.CloudIntegration
{
    public struct CloudTypeStruct
    {
        public static Dictionary<CloudType, string> CTDictionary
        {
            get
            {
                // A new dictionary is built on every read, so changes made to one returned
                // instance do not carry over to the next.
                return new Dictionary<CloudType, string>()
                {
                    {CloudType.MemsourceCloud, "Phrase TMS" },
                    {CloudType.TransifexCloud, "Transifex" },
                    {CloudType.CrowdinCloud, "Crowdin" },
                    {CloudType.SmartcatCloud, "Smartcat" }
                };
            }
        }
    }
}
