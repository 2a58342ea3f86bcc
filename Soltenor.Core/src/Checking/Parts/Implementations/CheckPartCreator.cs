/*
 * Exposes the check parts that MEF imports at construction.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Soltenor.Core.Checking.Parts.Interfaces;

namespace Soltenor.Core.Checking.Parts.Implementations
{
    [Export(typeof(ICheckPartCreator))]
    class CheckPartCreator : ICheckPartCreator
    {
        private readonly ICheckPart[] _parts;

        [ImportingConstructor]
        public CheckPartCreator([ImportMany] ICheckPart[] parts)
        {
            _parts = parts;
        }

        /// <summary>
        /// Returns the stored array itself, so callers get the same instance each time rather than
        /// a copy.
        /// </summary>
        public IEnumerable<ICheckPart> GetParts()
        {
            return _parts;
        }
    }
}
