/*
 * Declares the contract for getting report tab views, typed as IBaseTabView rather than object as
 * in the other tab providers.
 */
using System.Collections.Generic;
using Soltenor.Presentation.PrismExtensions.DynamicTabs;

namespace Soltenor.Presentation.UI.Tabs
{
  public interface IReportTabsProvider
  {
    IReadOnlyList<IBaseTabView> GetViews();
  }
}
