/*
 * Gives check factories a common base. Subclasses supply the part type, the active flag and check
 * creation. The settings service passed in at construction backs the Settings shortcut, and
 * produced error kinds default to none.
 */
using System;
using System.Collections.Generic;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.Checking.Checks.Interfaces;
using Soltenor.Core.Checking.Criterias;
using Soltenor.Core.Checking.Factories.Interfaces;
using Soltenor.Core.Domain.Enums;

namespace Soltenor.Core.Checking.Factories.Implementations
{
    public abstract class BaseCheckFactory : ICheckFactory
    {
        /// <summary>
        /// One shared empty list, so the default GetProducedErrorKindIds returns no error kinds
        /// without allocating on each call.
        /// </summary>
        private static readonly IReadOnlyList<Guid> EmptyErrorKindIds = new Guid[] { };

        protected readonly IAppSettingsService _settingsService;

        protected BaseCheckFactory(IAppSettingsService settingsService)
        {
            _settingsService = settingsService;
        }

        public abstract ICheck CreateCheck(CheckCriteria criteria);

        public abstract CheckPartType PartType { get; }

        public abstract bool IsActive { get; }

        /// <summary>
        /// Read through the service on every access rather than cached here.
        /// </summary>
        protected ISettingsContainer Settings => _settingsService.Settings;

        public virtual IReadOnlyList<Guid> GetProducedErrorKindIds()
        {
            return EmptyErrorKindIds;
        }
    }
}
