/*
 * A resource dictionary that loads each source URI once per process. The first instance given a
 * URI loads it and registers itself in a static cache; later instances merge that cached instance
 * instead of loading again.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Soltenor.Presentation.Domain {

    public class SharedResourceDictionary : ResourceDictionary {

        public static Dictionary<Uri, ResourceDictionary> _sharedDictionaries = new Dictionary<Uri, ResourceDictionary>();
        private Uri _sourceUri;

        public new Uri Source {
            get {
                return _sourceUri;
            }

            set {
                _sourceUri = value;
                // Dictionary keys cannot be null, so a null Source throws here.
                if (!_sharedDictionaries.ContainsKey(value)) {
                    base.Source = value;
                    _sharedDictionaries.Add(value, this);
                } else {
                    MergedDictionaries.Add(_sharedDictionaries[value]);
                }
            }

        }

    }

}
