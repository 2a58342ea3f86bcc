/*
 * Builds an Excel highlighter for one pending change from its unit, and keeps that change's
 * original target converted to FlexCel HTML in SavedTargetText.
 */
using Soltenor.Presentation.Report.PendingChanges;

namespace Soltenor.Presentation.Domain.Reports {

    public class PendingChangesExcelHighlighter : ExcelHighlighter {

        public string SavedTargetText { get; private set; }

        public PendingChangesExcelHighlighter(PendingChangeViewModel pendingChangeViewModel) : base(pendingChangeViewModel.Unit) {
            SavedTargetText = ConvertToFlexCelHtml(pendingChangeViewModel.OriginalTarget);
        }

    }
}
