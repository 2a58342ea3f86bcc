/*
 * Declares the Windows 10 data grid theme and the constants that identify the assembly's version,
 * build and signing key. The TargetView attributes tie the theme to the tree-gridflow, tableflow
 * and table views. The theme adds no members of its own, so its behavior comes from Theme.
 */
using System;
using System.Windows;
using Xceed.Utils.Wpf.Markup;
using Xceed.Wpf.DataGrid.Views;

namespace Xceed.Wpf.DataGrid.ThemePack
{
  [TargetView( typeof( TreeGridflowView ) )]
  [TargetView( typeof( TableflowView ) )]
  [TargetView( typeof( TableView ) )]
  public class Windows10Theme : Theme
  {
    public Windows10Theme()
    {
    }
  }
}

/// <summary>
/// XceedResourceDictionary inserts Version and PublicKeyToken into the resource URIs it builds, so
/// editing them changes which assembly those URIs resolve to.
/// </summary>
internal static class _XceedVersionInfo
{
  public const string BaseVersion = "6.6";
  public const string Version = "6.6.18312.21150";
  public const string PublicKeyToken = "ba83ff368b7563c6";
  public const string DesignFullName = "Xceed.Wpf.ThemePack.5.v6.6,Version=6.6.18312.21150,Culture=neutral,PublicKeyToken=ba83ff368b7563c6";
  public const string PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2";
}

internal static class _XceedVersionInfoCommon
{
  public const string Build = "18312";
  public const string Revision = "2115";
  public const string BuildRevision = ".18312.21150";
  public const string PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2";
}
