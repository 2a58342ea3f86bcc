using Soltenor.Presentation.CustomControls.UiBuilders;

namespace Soltenor.Presentation.CustomControls
{
    /// <summary>
    /// Builds a segment control's content from its segment view: the old content is cleared, then the
    /// new view is created when there is a segment to show.
    /// </summary>
    public abstract class SegmentPresenter
    {
        protected readonly ISegmentControl _control;
        protected readonly IUiBuilder _uiBuilder;

        protected SegmentPresenter(ISegmentControl control, IUiBuilder uiBuilder)
        {
            _control = control;
            _uiBuilder = uiBuilder;
        }

        public virtual void ClearSegmentView()
        {
            _control.ClearContent();
        }

        protected abstract void CreateView();

        public void CreateSegmentView()
        {
            ClearSegmentView();
            if (_control.SegmentView != null)
                CreateView();
        }
    }
}
