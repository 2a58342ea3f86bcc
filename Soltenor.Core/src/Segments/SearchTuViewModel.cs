/*
 * Wraps a translation unit found by a search so a replacement can be previewed and then applied to
 * its target. SetPreview builds a ReplaceTextFixer from the unit's target segment and the target
 * highlights, then raises change notices for Preview and IsReplaced. Preview and Replace both work
 * through that fixer. Until SetPreview is called, Preview is null and Replace does nothing.
 */
using System.Collections.Generic;
using Soltenor.Core.Segments.Fixers;

namespace Soltenor.Core.Segments
{
    public class SearchTuViewModel : TuViewModel
    {
        private IFixer _fixer;
        private bool _previewCreated;

        public SegmentViewModel Preview {
            get {
                if (_fixer == null)
                {
                    return null;
                }
                return _fixer.Preview;
            }
        }

        /// <summary>
        /// Stays false on a protected unit even after a preview has been built.
        /// </summary>
        public bool IsReplaced { get { return IsEditable && _previewCreated; } }

        public SearchTuViewModel(TuRanges tuRanges)
            : base(tuRanges.Tu, tuRanges.Source, tuRanges.Target)
        {}

        public void SetPreview(string replaceText)
        {
            _previewCreated = true;
            // Each call replaces any earlier fixer, so only the latest replacement text is
            // previewed and applied.
            _fixer = new ReplaceTextFixer(Tu.Target, Target.Highlights, replaceText);
            OnPropertyChanged("Preview");
            OnPropertyChanged("IsReplaced");
        }
        public void SetPreview(List<string> replaceText)
        {
            _previewCreated = true;
            _fixer = new ReplaceTextFixer(Tu.Target, Target.Highlights, replaceText);
            OnPropertyChanged("Preview");
            OnPropertyChanged("IsReplaced");
        }
        public void Replace()
        {
            if (_fixer != null)
            {
                _fixer.Fix();
            }
        }
    }
}
