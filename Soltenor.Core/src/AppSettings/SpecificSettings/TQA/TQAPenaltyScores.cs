/*
 * A settings entry that holds a penalty score for one error kind, identified by a Guid.
 */
using System;
using Soltenor.Core.AppSettings.Helpers;
using Soltenor.Core.AppSettings.Implementations;
using Soltenor.Core.AppSettings.Models;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Resources;

namespace Soltenor.Core.AppSettings.SpecificSettings.TQA
{
    public class TQAPenaltyScores : BaseSettings
    {
        private AppSetting<int> _penaltyScore;
        public Guid ErrorKindId { get; set; }

        public AppSetting<int> PenaltyScore
        {
            // Created lazily without an argument on first read, so PenaltyScore never returns
            // null.
            get => _penaltyScore ?? (_penaltyScore = new AppSetting<int>());
            set => _penaltyScore = value;
        }
    }
}
