/*
 * Keeps every ICheckFactory export that MEF gathers into the constructor, and hands out those
 * whose PartType matches the requested check part type.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Soltenor.Core.Checking.Factories.Interfaces;
using Soltenor.Core.Domain.Enums;

namespace Soltenor.Core.Checking.Factories.Implementations
{
    [Export(typeof(ICheckFactoryCreator))]
    class CheckFactoryCreator : ICheckFactoryCreator
    {
        private readonly ICheckFactory[] _factories;

        [ImportingConstructor]
        public CheckFactoryCreator([ImportMany] ICheckFactory[] factories)
        {
            _factories = factories;
        }

        public IEnumerable<ICheckFactory> GetCheckFactories(CheckPartType partType)
        {
            // The filter runs lazily each time the result is enumerated; a part type no factory
            // reports yields an empty sequence.
            return _factories.Where(x => x.PartType == partType);
        }
    }
}
