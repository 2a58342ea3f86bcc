/*
 * Registers a check part of type Common with MEF. It is exported both under its own type and as
 * ICheckPart. All of its behaviour comes from BaseCheckPart, typed with CommonError.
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

namespace Soltenor.Formal
{
    /// <summary>
    /// The two exports let the container hand out this part under its concrete type and also to any
    /// import of ICheckPart.
    /// </summary>
    [Export]
    [Export(typeof (ICheckPart))]
    public class CommonPart : BaseCheckPart<CommonError>
    {
        public override CheckPartType PartType { get { return CheckPartType.Common; } } 

		/// <summary>
		/// MEF builds the part through this constructor, filling each parameter from the container
		/// and passing all of them unchanged to the base class.
		/// </summary>
		[ImportingConstructor]
        public CommonPart(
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
