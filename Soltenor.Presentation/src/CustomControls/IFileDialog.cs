/*
 * File dialog abstraction: show it with or without an owner window, then read the selected names.
 */
using System.Windows;

namespace Soltenor.Presentation.CustomControls
{
    public interface IFileDialog
    {
        string FileName { get; }

        string[] FileNames { get; }

        bool ShowDialog();

        bool ShowDialog(Window owner);
    }
}
