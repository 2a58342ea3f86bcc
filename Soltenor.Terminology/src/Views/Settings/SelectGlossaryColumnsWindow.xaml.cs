using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Soltenor.Terminology.Domain.Enums;
using Soltenor.Terminology.Domain.Glossaries;
using Soltenor.Terminology.ViewModels.Settings;

namespace Soltenor.Terminology.Views.Settings
{
    /// <summary>
    /// Modal dialog that maps a glossary's columns to languages; it hosts SelectGlossaryColumnsViewModel
    /// and closes when the view model asks to.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SelectGlossaryColumnsWindow
    {
        public SelectGlossaryColumnsViewModel ViewModel { get; }

        public bool IgnoreFirstRow => ViewModel.IgnoreFirstRow;

        /// <summary>
        /// The mappings that got at least one column; empty after Cancel.
        /// </summary>
        public List<GlossaryColumnsMappingModel> ColumnMappings => ViewModel.ColumnMappings.Where(m => m.TargetLanguage != null && m.TargetLanguage.IsMapped).ToList();

        [ImportingConstructor]
        public SelectGlossaryColumnsWindow(SelectGlossaryColumnsViewModel viewModel)
        {
            InitializeComponent();
            ViewModel = viewModel;
            DataContext = viewModel;
            viewModel.CloseRequested += (s, e) => DialogResult = ColumnMappings.Any();
        }

        public void LoadPreview(List<string> headers, IEnumerable<IEnumerable<string>> previewItems, ImportGlossaryMode mode, List<GlossaryColumnsMappingModel> initialMappings)
        {
            ViewModel.LoadPreview(headers, previewItems.Select(p => p.ToList()).ToList(), mode, initialMappings);
        }
    }
}
