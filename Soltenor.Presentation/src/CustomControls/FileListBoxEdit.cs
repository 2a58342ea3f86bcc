/*
 * A list box of filter expressions over the FileName column: one item that shows all rows, then
 * one item for each file the file service reports as loaded. The list is built once in the
 * constructor.
 */
using System;
using System.Linq;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using CommonServiceLocator;
using Soltenor.Core.Data.Files.Services.Interfaces;

namespace Soltenor.Presentation.CustomControls
{
    public class FileListBoxEdit : ListBoxEdit
    {
        private const string ColumnName = "FileName";
        private IBlFileService _fileService;

        private IBlFileService FileService
        {
            // The service is resolved through the service locator on first use and cached, so the
            // locator must already be configured when the control is constructed.
            get { return _fileService ?? (_fileService = ServiceLocator.Current.GetInstance<IBlFileService>()); }
        }

        public FileListBoxEdit()
        {
            var allItem = new CustomComboBoxItem
            {
                DisplayValue = Soltenor.Presentation.Resources.Grids.ShowAllFilter,
                EditValue = String.Format("[{0}] <> ''", ColumnName)
            };

            var items = FileService.GetLoadedFiles().Select(
                x => new CustomComboBoxItem
                {
                    DisplayValue = x.FullName,
                    EditValue = String.Format("[{0}] == '{1}'",
                        ColumnName,
                        x.FullName.Replace("'", "''"))
                }).ToArray();

            // The show-all item goes in first, so it heads the list ahead of every file.
            Items.Add(allItem);
            Items.AddRange(items);
        }
    }
}
