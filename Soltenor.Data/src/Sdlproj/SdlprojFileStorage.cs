/*
 * Lists the translatable files of an .sdlproj project so that the XLIFF storage it inherits can
 * handle them. GetContainerEntries parses the project XML, takes the source language code from
 * GetLanguagesData and the newest physical path of each language file from GetAllFilesPaths. It
 * keeps only the .sdlxliff target-language paths and resolves them against the project's folder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Xml.Linq;
using Soltenor.Core.Data.Files.Services.Interfaces;
using Soltenor.Core.Data.Files.Storages.Interfaces;
using Soltenor.Data.Formats.Xliff;
using Soltenor.Data.Formats.Xliff.Default;
using Soltenor.Data.Resources;
using Soltenor.Licenses.Services;
using Soltenor.Utilities.Languages;
using Soltenor.Utilities.System;

namespace Soltenor.Data.Formats.Sdlproj
{
    [Export(typeof(IBlFileStorage))]
    public class SdlprojFileStorage : XliffFileStorage
    {
        [ImportingConstructor]
        public SdlprojFileStorage(IFileLockService fileLockService, ISystemUtils systemUtils, ILicenseService licenseService, ILanguageService languageService) : base(fileLockService, systemUtils, licenseService, languageService)
        {
            Description = Files.SdlprojFormatDescription;
            Extensions = new[] { ".sdlproj" };
        }

        protected override List<string> GetContainerEntries(string containerPath)
        {
            var fileContent = XDocument.Parse(_systemUtils.File.ReadAllText(containerPath));
            var languagesData = GetLanguagesData(fileContent);
            var allFilesPaths = GetAllFilesPaths(fileContent);
            // Both checks ignore case. With source "en-US", the path "en-US\a.sdlxliff" is dropped
            // as a source-language copy, while "de-DE\a.sdlxliff" is kept.
            var sdlxliffFilesPaths = allFilesPaths.Where(f => f.ToLowerInvariant().EndsWith(".sdlxliff") &&
                                                              !f.ToLowerInvariant().StartsWith(languagesData.Item1.ToLowerInvariant())).ToList();
            var folderPath = _systemUtils.Path.GetDirectory(containerPath);
            // The project stores paths relative to itself, so each one is joined to the project's
            // directory.
            return sdlxliffFilesPaths.Select(f => _systemUtils.Path.Combine(folderPath, f)).ToList();
        }

        private static Tuple<string, List<string>> GetLanguagesData(XDocument fileContent)
        {
            var languageDirections = fileContent.Descendants(SdlprojNames.LanguageDirection).ToList();

            // Without a language direction there is no source code to filter by, so the file is
            // rejected as malformed.
            if (!languageDirections.Any())
            {
                throw new FormatException("No language direction found in sdlproj file");
            }

            // Only the first direction sets the source language, and the other directions are
            // assumed to share it.
            var sourceLanguageCode = languageDirections.First().Attribute(SdlprojNames.SourceLanguageCode).Value;
            var targetLanguageCodes = languageDirections.Select(d => d.Attribute(SdlprojNames.TargetLanguageCode).Value).ToList();

            return new Tuple<string, List<string>>(sourceLanguageCode, targetLanguageCodes);
        }

        private static List<string> GetAllFilesPaths(XDocument fileContent)
        {
            var allVersionsOfFiles = new List<XElement>();

            foreach (var languageFile in fileContent.Descendants(SdlprojNames.LanguageFile))
            {
                var versions = languageFile.Descendants(SdlprojNames.FileVersion).ToList();
                // The highest VersionNumber is taken as a number, so "10" beats "9". A language
                // file with no versions makes Max throw.
                var maxVersion = versions.Select(v => int.Parse(v.Attribute(SdlprojNames.VersionNumber).Value)).Max();
                // The version is matched by its text. With versions "1", "3" and "2", the element
                // "3" is chosen, and two elements with that same number would make Single throw.
                allVersionsOfFiles.Add(versions.Single(v => v.Attribute(SdlprojNames.VersionNumber).Value == maxVersion.ToString()));
            }

            return allVersionsOfFiles.Select(v => v.Attribute(SdlprojNames.PhysicalPath).Value).ToList();
        }
    }
}
