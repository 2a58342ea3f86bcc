/*
 * Keeps an observable list of report tab views in step with each view's visibility, always in the
 * order the provider returned them. RebuildForShow reconciles the whole list and, on its first
 * call, subscribes to visibility changes on views that support them. Later "IsVisible"
 * notifications only insert newly visible tabs at their provider position, and are marshalled to
 * the UI dispatcher first. SelectedTab is kept when its view survives a rebuild; otherwise
 * selection falls back to the first tab.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using Soltenor.Core.Mvvm;
using Soltenor.Presentation.PrismExtensions.DynamicTabs;
using Soltenor.Presentation.Search;
using Soltenor.Presentation.UI.Tabs;

namespace Soltenor.Presentation.Report
{
    [Export]
    public class ReportTabsController : ViewModelBase
    {
        /// <summary>
        /// Fixed list taken once from the provider; its order defines tab order everywhere in this
        /// class.
        /// </summary>
        private readonly IReadOnlyList<IBaseTabView> _allViews;
        /// <summary>
        /// Set on the first RebuildForShow so that visibility handlers are attached only once.
        /// </summary>
        private bool _subscribed;

        private object _selectedTab;
        public object SelectedTab
        {
            get => _selectedTab;
            set => SetProperty(ref _selectedTab, value);
        }

        public ObservableCollection<object> Tabs { get; } = new ObservableCollection<object>();

        [ImportingConstructor]
        public ReportTabsController(IReportTabsProvider provider)
        {
            _allViews = provider.GetViews();
        }

        public void RebuildForShow()
        {
            SubscribeVisibilityOnce();

            var previouslySelected = SelectedTab;
            var desired = _allViews
                .Where(v => v.IsViewVisible)
                .Cast<object>()
                .ToList();

            // Copied with ToList first because removing from Tabs while enumerating it would
            // invalidate the enumerator.
            foreach (var t in Tabs.Where(t => !desired.Contains(t)).ToList())
            {
                Tabs.Remove(t);
            }

            // Top-to-bottom insert keeps provider order as items are inserted in sequence.
            for (int i = 0; i < desired.Count; i++)
            {
                // Insert(i) stays in range as long as Tabs already held its items in provider
                // order. For example, with provider A,B,C,D, Tabs A,C and desired A,B,D: C is
                // removed leaving A, then B goes to index 1 and D to index 2, giving A,B,D.
                if (!Tabs.Contains(desired[i]))
                {
                    Tabs.Insert(i, desired[i]);
                }
            }

            // When Tabs is empty, FirstOrDefault gives null and nothing is selected.
            SelectedTab = previouslySelected != null && Tabs.Contains(previouslySelected)
                ? previouslySelected
                : Tabs.FirstOrDefault();
        }

        public void SelectSearchTab()
        {
            // Does nothing when no SearchView is currently among Tabs, for example while that view
            // is hidden.
            var search = Tabs.OfType<SearchView>().FirstOrDefault();
            if (search != null)
            {
                SelectedTab = search;
            }
        }

        private void SubscribeVisibilityOnce()
        {
            if (_subscribed)
            {
                return;
            }

            _subscribed = true;

            // Views whose ViewModel is null at this moment are skipped and are not checked again
            // later.
            foreach (var baseView in _allViews.OfType<IDynamicVisibilityTabView>())
            {
                if (baseView.ViewModel != null)
                {
                    baseView.ViewModel.PropertyChanged += OnTabVisibilityChanged;
                }
            }
        }

        private void OnTabVisibilityChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "IsVisible")
            {
                return;
            }

            // Without a running Application there is no dispatcher, and the notification is
            // dropped.
            var dispatcher = Application.Current?.Dispatcher;

            if (dispatcher == null)
            {
                return;
            }

            if (!dispatcher.CheckAccess())
            {
                // Re-enters this handler on the dispatcher thread, so Tabs is only changed there.
                dispatcher.BeginInvoke(new System.Action(() => OnTabVisibilityChanged(sender, e)));
                return;
            }

            foreach (var baseView in _allViews.OfType<IDynamicVisibilityTabView>())
            {
                // Only the view whose ViewModel raised the event is considered, and the loop stops
                // at the first match.
                if (!ReferenceEquals(baseView.ViewModel, sender))
                {
                    continue;
                }

                // Only inserts; never removes.
                if (baseView.IsViewVisible && !Tabs.Contains(baseView))
                {
                    InsertAtProviderPosition(baseView);
                }

                break;
            }
        }

        private void InsertAtProviderPosition(IBaseTabView view)
        {
            // Counts the provider views before this one that are already shown. With provider
            // A,B,C,D and Tabs A,D, inserting C counts only A, so C lands at index 1, giving
            // A,C,D.
            int insertIndex = 0;

            foreach (var candidate in _allViews)
            {
                if (ReferenceEquals(candidate, view))
                {
                    break;
                }

                if (Tabs.Contains(candidate))
                {
                    insertIndex++;
                }
            }

            Tabs.Insert(insertIndex, view);
        }
    }
}
