/*
 * Presents a translation unit to the UI. It mostly forwards the unit's properties and builds a
 * SegmentViewModel for the source and for the target, each with optional highlights. Editability
 * and protection come from a shared IProtectionService. Refresh pushes the current editability
 * into both segment view models. Two view models are equal when their units are equal and their
 * highlights cover the same elements and the same text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonServiceLocator;
using Soltenor.Core.Data.Files.BlFiles.Interfaces;
using Soltenor.Core.Mvvm;
using Soltenor.Core.Protection.Services.Interfaces;
using Soltenor.Utilities.Regexes;

namespace Soltenor.Core.Segments
{
    public class TuViewModel : ViewModelBase
    {
        public ITranslationUnit Tu { get; private set; }
        public SegmentViewModel Source { get; set; }
        public SegmentViewModel Target { get; set; }
       
        /// <summary>
        /// Resolved once, when the type is first used, so the service locator must be configured
        /// before any TuViewModel is created.
        /// </summary>
        internal static IProtectionService ProtectionService = ServiceLocator.Current.GetInstance<IProtectionService>();
        public bool IsProtected { get { return ProtectionService.IsProtected(Tu); } }

        public string Id { get { return Tu.Id; } }
        public string Match { get { return Tu.Match; } }
        public int MatchPercent {get { return Tu.MatchPercent; } }
        public string Position {get{ return Tu.Position;} }
        public int Index {get{ return Tu.Index;} }
        public string Status { get; private set; }
        public string FullPath { get { return Tu.FullFileName; } }
        public string FileName { get { return Tu.FileName; } }
        public IBlFile File { get { return Tu.File; } }

        public string SourceLanguage { get { return Tu.Languages.Source.LocalizedName; } }
        public string TargetLanguage { get { return Tu.Languages.Target.LocalizedName; } }
        /// <summary>
        /// Read fresh each time. The segment view models copy this value only at construction or on
        /// Refresh.
        /// </summary>
        public bool IsEditable { get { return ProtectionService.IsEditingEnabled(Tu); } }
        public string ResourceName { get { return Tu.ResourceName; } }

        public TuViewModel(ITranslationUnit tu) : this(tu, null, null)
        {
        }

        public TuViewModel(ITranslationUnit tu,  List<SegmentRange> sourceHighlights,  List<SegmentRange> targetHighlights)
        {
            Tu = tu;
            Source = new SegmentViewModel(Tu.Source, Tu.Languages.Source, sourceHighlights) { IsManuallyEditable = IsEditable};
            Target = new SegmentViewModel(Tu.Target, Tu.Languages.Target, targetHighlights) { IsManuallyEditable = IsEditable };
            // Inserts a space between the two captured groups of each regex match. A null status
            // becomes an empty string.
            Status = RegexUtils.Text.LowerUpperCaseAdjacent.Replace(tu.Status ?? string.Empty, "$1 $2");
        }

        public void Refresh()         {
            Source.IsManuallyEditable = Target.IsManuallyEditable = IsEditable;
            OnPropertyChanged("IsProtected");
        }

        public override bool Equals(object obj)
        {
            // Exact type match, so a SearchTuViewModel never equals a plain TuViewModel.
            if (obj == null || obj.GetType() != GetType())
            {
                return false;
            }

            var other = (TuViewModel)obj;
            var sourceHighlightsEqual = AreSegmentHighlightsEqual(Source, other.Source);
            var targetHighlightsEqual = AreSegmentHighlightsEqual(Target, other.Target);

            return Tu.Equals(other.Tu) && sourceHighlightsEqual && targetHighlightsEqual;    
        }

        private static bool AreSegmentHighlightsEqual(SegmentViewModel first, SegmentViewModel second)
        {
            // Highlights are paired in order by Zip, so the same ranges listed in a different
            // order compare unequal.
            if (first.Highlights.Count == second.Highlights.Count)
            {
                return first.Highlights.Zip(second.Highlights, (f, s) => AreHighlightsEqual(first.Segment, f, second.Segment, s)).All(x => x);
            }
            return false;
        }

        private static bool AreHighlightsEqual(ISegment firstSegment, SegmentRange first, ISegment secondSegment, SegmentRange second)
        {
            if (first.Ranges.Count == second.Ranges.Count)
            {
                return first.Ranges.Zip(second.Ranges, (f, s) => AreRangesEqual(firstSegment, f, secondSegment, s)).All(x => x);
            }
            return false;
        }

        private static bool AreRangesEqual(ISegment firstSegment, ElementRange first, ISegment secondSegment, ElementRange second)
        {
            // Elements are compared by their index in their own segment, not by reference.
            var firstIndex = firstSegment.GetAllElements().IndexOf(first.Element);
            var secondIndex = secondSegment.GetAllElements().IndexOf(second.Element);

            if (firstIndex != secondIndex)
            {
                return false;
            }       

            // Compares the highlighted text in long tag form. Start 2 and End 4 give Substring(2,
            // 3), so the range must lie within the element text.
            var firstValue = first.Element.GetText(Domain.Enums.TagMode.Long).Substring(first.Start, first.Length);
            var secondValue = second.Element.GetText(Domain.Enums.TagMode.Long).Substring(second.Start, second.Length);

            return firstValue.Equals(secondValue, StringComparison.InvariantCulture);
        }

        public override int GetHashCode()
        {
            // Uses only the unit, which is consistent with Equals because equal view models have
            // equal units.
            return Tu.GetHashCode();
        }
    }
}
