/*
 * Declares the contract for getting file filter tab views as a read-only list of plain objects.
 */
using System.Collections.Generic;
using Soltenor.Presentation.PrismExtensions.DynamicTabs;

namespace Soltenor.Presentation.UI.Tabs
{
  public interface IFileFilterTabsProvider
  {
    IReadOnlyList<object> GetViews();
  }
}
