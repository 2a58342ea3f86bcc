/*
 * Turns every MEF-exported provider into a lookup from cloud type to provider, then returns the
 * registered provider for a requested type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Soltenor.CloudIntegration.Provider.Interfaces;

namespace Soltenor.CloudIntegration.Provider
{
    [Export(typeof(ICloudProviderFactory))]
    public class CloudProviderFactory : ICloudProviderFactory
    {
        private readonly Dictionary<CloudType, ICloudProvider> _cloudProviders;

        [ImportingConstructor]
        public CloudProviderFactory([ImportMany]Lazy<ICloudProvider, ICloudProviderMetadata>[] cloudProviders)
        {
            _cloudProviders = new Dictionary<CloudType, ICloudProvider>();
            foreach (var f in cloudProviders)
            {
                // Reading Value instantiates each lazy provider right here. Two exports declaring
                // the same CloudType make Add throw, which fails construction of the factory.
                _cloudProviders.Add(f.Metadata.CloudType, f.Value);
            }
        }

        public ICloudProvider Create(CloudType cloudType)
        {
            // An unregistered type throws KeyNotFoundException; repeated calls return the same
            // instance.
            return _cloudProviders[cloudType];
        }
    }
}
