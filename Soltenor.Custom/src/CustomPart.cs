/*
 * Plugs the user-defined checks into checking as one check part whose errors are CustomError. All
 * behaviour comes from BaseCheckPart; this class only names its part type and passes its services
 * through.
 */
using System.ComponentModel.Composition;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Factories.Interfaces;
using Soltenor.Core.Checking.Parts.Implementations;
using Soltenor.Core.Checking.Parts.Interfaces;
using Soltenor.Core.Checking.Services;
using Soltenor.Core.Data.Files.Services.Interfaces;
using Soltenor.Core.Domain.Enums;
using Soltenor.Core.Messaging;
using Soltenor.Core.Protection.Services.Interfaces;
using Soltenor.Utilities.Languages;

namespace Soltenor.Custom
{
    /// <summary>
    /// Runs the user-defined checks (the factories of CheckPartType.Custom) and keeps their errors.
    /// </summary>
    [Export]
    [Export(typeof(ICheckPart))]
    public class CustomPart : BaseCheckPart<CustomError>
    {
        public override CheckPartType PartType => CheckPartType.Custom;

        /// <summary>
        /// The six services are handed to the base unchanged and in order. Because the class is
        /// exported both as CustomPart and as ICheckPart, it can be imported directly or together
        /// with the other check parts.
        /// </summary>
        [ImportingConstructor]
        public CustomPart(
            ICheckFactoryCreator factoryCreator,
            IProtectionService protectionService,
            IEventBus eventBus,
            IBlFileService blFileService,
            ILanguageService languageService,
            IErrorStorage errorStorage)
            : base(factoryCreator, protectionService, eventBus, blFileService, languageService, errorStorage)
        {
        }
    }
}
