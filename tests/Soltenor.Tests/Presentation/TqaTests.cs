/*
 * Checks the TQA calculation on one file of two units. Settings enable TQA with a single penalty
 * of 1 for the empty-target kind and are loaded into the program's settings service. Three errors
 * go into the program's error storage, one of them auto-ignored. The calculation service is then
 * composed over a file service that lists only that file, and Calculate is called. The settings
 * and errors are loaded before the calculator is composed and run, and its other imports come from
 * ProgramComposition.Instance's container.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Threading.Tasks;
using Soltenor.Core.AppSettings.Implementations;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.AppSettings.SpecificSettings.TQA;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Services;
using Soltenor.Core.Data.Files;
using Soltenor.Core.Data.Files.BlFiles.Interfaces;
using Soltenor.Core.Data.Files.FileContainers.Interfaces;
using Soltenor.Core.Data.Files.Services.Interfaces;
using Soltenor.Core.Tasks;
using Soltenor.Presentation.TQA;
using Xunit;
using Soltenor.Tests.Common;

namespace Soltenor.Tests.Presentation
{
    /// <summary>
    /// Shares the "Core" collection with the other tests that use ProgramComposition.Instance, so
    /// that they do not run in parallel over its settings and error storage.
    /// </summary>
    [Collection("Core")]
    public class TqaTests
    {
        // Two errors of a kind scored 1 and one ignored error over a file of 3 (target) words: the score is
        // exp(-2 / 3) = 0.5134, and the result passes while 1 - score stays within the threshold (per mille).
        [Theory]
        [InlineData(500, "Pass")]
        [InlineData(450, "Failed")]
        public void ScoresTheUnignoredErrorsAgainstThePenalties(int threshold, string expected)
        {
            // A fresh GUID in the path keeps this file apart from files made by earlier runs in
            // the shared composition. Its target words are "Datei öffnen" (2) and "Schließen" (1),
            // which gives the word count of 3 checked below.
            var file = ProgramComposition.Instance.File("/tqa/" + Guid.NewGuid() + ".txt", ("Open the file", "Datei öffnen"), ("Close it", "Schließen"));
            var kind = ErrorKind.Formal.Omissions.EmptyTargetSegment;
            var settings = new SettingsContainer();
            settings.TQA.IsTQAEnabled.Value = true;
            settings.TQA.PassFailThreshold.Value = threshold;
            settings.TQA.PenaltyScores.Value = new ObservableCollection<TQAPenaltyScores>
            {
                new TQAPenaltyScores { ErrorKindId = kind.Id, PenaltyScore = new AppSetting<int>(1) }
            };
            // Loading replaces the program's current settings, so the threshold and penalty set
            // above are the ones Calculate reads.
            ProgramComposition.Instance.Get<IAppSettingsService>().Load(settings);
            // One error per unit gives two errors, and each counts at the kind's penalty of 1.
            var errors = file.TranslationUnits.Select(tu => new CommonError(kind, tu, null, null)).ToList();
            var ignored = new CommonError(kind, file.TranslationUnits[0], null, null);
            // The third error sits on the first unit but is auto-ignored, so it must not count:
            // the exponent stays at -2 / 3 and does not become -3 / 3.
            ignored.SetAutoIgnored();
            errors.Add(ignored);
            // Reset gives the storage exactly these three errors in place of whatever earlier
            // tests left there.
            ProgramComposition.Instance.Get<IErrorStorage>().Reset(errors);

            // With a score of 0.5134, 1 - score = 0.4866. A threshold of 500 per mille (0.5) lets
            // it pass, and 450 (0.45) makes it fail.
            var result = Calculator(file).Calculate();

            Assert.Equal(3, file.GetWordsCount());
            Assert.Equal(Math.Round(Math.Exp(-2.0 / 3), 4), result.TQA, 4);
            Assert.Equal(expected, result.Result);
        }

        // The TQA service composed as the program composes it, over a file service holding the file:
        // no file loads past the licence guard here, so the file is handed over as loaded.
        private static ITQACalculationService Calculator(IBlFile file)
        {
            // A child container over the program's container, holding only the batch that exports
            // LoadedFiles as the file service.
            var files = new CompositionContainer(ProgramComposition.Instance.Container);
            var batch = new CompositionBatch();
            batch.AddExportedValue<IBlFileService>(new LoadedFiles(file));
            files.Compose(batch);
            // The service type is looked up by name in the assembly that declares its interface,
            // so it can be catalogued on its own.
            var type = typeof(ITQACalculationService).Assembly.GetType("Soltenor.Presentation.TQA.TQACalculationService");
            // A catalog of that single type, composed with the child container as its export
            // provider, builds one calculator whose imports come through that chain.
            return new CompositionContainer(new TypeCatalog(type), files).GetExportedValue<ITQACalculationService>();
        }

        /// <summary>
        /// File service for the calculator. Only the listing members answer, and both
        /// GetLoadedFiles and GetAllFiles give a new one-item list on each call. Every member that
        /// adds, removes, saves or checks support throws NotSupportedException, so a calculation
        /// that reached any of them would fail the test.
        /// </summary>
        private sealed class LoadedFiles : IBlFileService
        {
            private readonly IBlFile _file;
            public LoadedFiles(IBlFile file) { _file = file; }
            public List<IBlFile> GetLoadedFiles() => new List<IBlFile> { _file };
            public List<IBlFile> GetAllFiles() => GetLoadedFiles();
            public bool IsLoadingFiles => false;
            public IBlFile GetFile(string path) => throw new NotSupportedException();
            public Task<IBlFileContainer> AddFileAsync(string path) => throw new NotSupportedException();
            public Task<IBlFileContainer> AddFileAsync(string path, FileParameters parameters) => throw new NotSupportedException();
            public Task<IBlFileContainer> AddFilesAsync(IEnumerable<string> paths) => throw new NotSupportedException();
            public Task<IBlFileContainer> AddFilesAsync(IEnumerable<string> paths, FileParameters parameters) => throw new NotSupportedException();
            public Task<IBlFileContainer> AddFilesAsync(IEnumerable<string> paths, FileParameters parameters, TaskCriteria taskCriteria) => throw new NotSupportedException();
            public void RemoveFile(IBlFile file) => throw new NotSupportedException();
            public void RemoveFile(IBlFile file, FileParameters parameters) => throw new NotSupportedException();
            public void RemoveFiles(IEnumerable<IBlFile> files) => throw new NotSupportedException();
            public void RemoveFiles(IEnumerable<IBlFile> files, FileParameters parameters) => throw new NotSupportedException();
            public void RemoveAllFiles() => throw new NotSupportedException();
            public void RemoveAllFiles(FileParameters parameters) => throw new NotSupportedException();
            public Task RemoveFilesAsync(IEnumerable<IBlFile> files) => throw new NotSupportedException();
            public Task RemoveFilesAsync(IEnumerable<IBlFile> files, FileParameters parameters) => throw new NotSupportedException();
            public Task RemoveAllFilesAsync() => throw new NotSupportedException();
            public Task RemoveAllFilesAsync(FileParameters parameters) => throw new NotSupportedException();
            public Task SaveFile(IBlFile file) => throw new NotSupportedException();
            public IEnumerable<string> GetStoragesInfo() => throw new NotSupportedException();
            public bool IsFileSupported(string path) => throw new NotSupportedException();
            public IEnumerable<string> GetSupportedFiles(IEnumerable<string> paths) => throw new NotSupportedException();
        }
    }
}
