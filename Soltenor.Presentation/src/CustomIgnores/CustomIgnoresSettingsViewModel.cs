/*
 * Edits the custom ignore rules and their entries, which are stored in the CustomIgnore section of
 * the application settings. Rules and entries live in two separate lists, and each entry points to
 * its rule through a RuleId. ElementaryEntries shows only the entries of the selected rule and is
 * rebuilt each time the selection changes. The commands change the settings lists and the visible
 * collection together. When a profile loads, the selection is reset so the view reads the new
 * settings.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using Soltenor.Core.AppSettings.Enums;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.AppSettings.Models;
using Soltenor.Core.AppSettings.SpecificSettings;
using Soltenor.Core.AppSettings.ViewModels;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Messages.Settings;
using Soltenor.Core.Messaging;
using Soltenor.Core.Prism.Commands;
using Soltenor.Presentation.Resources;
using Soltenor.Utilities.Extensions;

#endregion

namespace Soltenor.Presentation.CustomIgnores
{
    [Export]
    public class CustomIgnoresSettingsViewModel : BaseSettingsViewModel
    {
        /// <summary>
        /// Holds the entries whose RuleId matches the selected rule; after each selection change it
        /// is a new filtered collection, not a live view of the settings list.
        /// </summary>
        private ObservableCollection<CustomIgnoreEntry> _elementaryEntries;
        private CustomIgnoreRule _selectedIgnoreRule;
        private List<CustomIgnorePosition> _ignorePositions;
        private List<CheckErrorKind> _ignorableKinds;

        public override string HeaderInfo => Main.CustomIgnoresTabHeader;

        /// <summary>
        /// Hands the CustomIgnore section to the base class, so the base works on this section of
        /// the shared settings.
        /// </summary>
        public override BaseSettings Settings => _settingsService.Settings.CustomIgnore;

        public ObservableCollection<CustomIgnoreEntry> ElementaryEntries
        {
            get => _elementaryEntries;
            set => SetProperty(ref _elementaryEntries, value);
        }

        public CustomIgnoreRule SelectedIgnoreRule
        {
            get => _selectedIgnoreRule;
            set
            {
                // While the field is null, any value, null included, is accepted and processed.
                // Otherwise the rule's Equals decides, so reselecting an equal rule does not
                // reload its entries.
                if (_selectedIgnoreRule == null || !_selectedIgnoreRule.Equals(value))
                {
                    _selectedIgnoreRule = value;
                    SelectedRuleChanged();
                    OnPropertyChanged(nameof(SelectedIgnoreRule));
                }
            }
        }

        public List<CustomIgnorePosition> IgnorePositions
        {
            get => _ignorePositions;
            set => SetProperty(ref _ignorePositions, value);
        }

        public List<CheckErrorKind> IgnorableKinds
        {
            get => _ignorableKinds;
            set => SetProperty(ref _ignorableKinds, value);
        }

        public List<CustomIgnoreMode> IgnoreModes { get; private set; }

        public ICommand AddIgnoreRuleCommand { get; private set; }
        public ICommand RemoveIgnoreRuleCommand { get; private set; }
        public ICommand AddEntryCommand { get; private set; }
        public ICommand RemoveEntryCommand { get; private set; }

        [ImportingConstructor]
        public CustomIgnoresSettingsViewModel(IAppSettingsService settingsService, IEventBus eventBus) : base(settingsService, eventBus)
        {
            ElementaryEntries = new ObservableCollection<CustomIgnoreEntry>();
            // ElementaryEntries must exist before this line, because the setter calls
            // SelectedRuleChanged, which clears the collection when there are no rules and
            // FirstOrDefault returns null.
            SelectedIgnoreRule = _settingsService.Settings.CustomIgnore.IgnoreRules.Value.FirstOrDefault();
            IgnorePositions = Enum.GetValues(typeof(CustomIgnorePosition)).OfType<CustomIgnorePosition>().ToList();
            IgnoreModes = Enum.GetValues(typeof(CustomIgnoreMode)).OfType<CustomIgnoreMode>().ToList();

            // Handled on the UI thread because the reset replaces collections that views are bound
            // to.
            eventBus.SubscribeOnUIThread<ProfileLoadedMessage>(this, m => { ResetSelection(); });
            LoadErrorKinds();
            InitializeCommands();
        }

        private void ResetSelection()
        {
            // With the field null, the setter skips its equality check. So the first rule of the
            // newly loaded profile is applied and its entries reloaded even when it equals the
            // previous selection.
            SelectedIgnoreRule = null;
            SelectedIgnoreRule = _settingsService.Settings.CustomIgnore.IgnoreRules.Value.FirstOrDefault();
        }

        private void InitializeCommands()
        {
            AddIgnoreRuleCommand = new RelayCommand(AddIgnoreRule);
            RemoveIgnoreRuleCommand = new RelayCommand<CustomIgnoreRule>(RemoveIgnoreRule);
            // Only the entry-add command has a can-execute check, because AddIgnoreEntry reads
            // SelectedIgnoreRule.Id and needs a selected rule.
            AddEntryCommand = new RelayCommand(AddIgnoreEntry, () => SelectedIgnoreRule != null);
            RemoveEntryCommand = new RelayCommand<CustomIgnoreEntry>(RemoveIgnoreEntry);
        }

        private void LoadErrorKinds()
        {
            // These are the error kinds a rule can target. They are listed out of order in the
            // code and then sorted by Message, so the list appears in the UI in message order.
            IgnorableKinds = new List<CheckErrorKind>
            {
                ErrorKind.Formal.Numbers.DifferentAmountOfSameSigns,
                ErrorKind.Formal.Measurement.InconsistentMeasurementUnits,
                ErrorKind.Formal.Numbers.InvalidNumberFormatting,
                ErrorKind.Formal.Untranslatables.ReverseUntranslatableNotFound,
                ErrorKind.Formal.Untranslatables.ForwardUntranslatableNotFound,
                ErrorKind.Formal.Untranslatables.DifferentNumberOfUntranslatables,
                ErrorKind.Formal.LetterCase.DifferentCapitalization,
                ErrorKind.Formal.LetterCase.UppercaseCharacterAfterLowercase,
                ErrorKind.Formal.Punctuations.MultipleSpacingInSuccession,
                ErrorKind.Formal.Punctuations.MissingEndPunctuationCharactersInSource,
                ErrorKind.Formal.Punctuations.MissingEndPunctuationCharactersInTarget,
                ErrorKind.Formal.Punctuations.MultiplePunctuations,
                ErrorKind.Formal.Punctuations.IncorrectSpaceBeforePunctuation,
                ErrorKind.Formal.Punctuations.IncorrectSpaceAfterPunctuation,
                ErrorKind.Formal.Punctuations.MissingSpaceBeforePunctuation,
                ErrorKind.Formal.Punctuations.MissingSpaceAfterPunctuation,
                ErrorKind.Formal.Punctuations.RequiredHardSpaceBeforePunctuation,
                ErrorKind.Formal.Punctuations.RequiredHardSpaceAfterPunctuation,
                ErrorKind.Formal.Punctuations.IncorrectSpaceBeforeSign,
                ErrorKind.Formal.Punctuations.IncorrectSpaceAfterSign,
                ErrorKind.Formal.Punctuations.MissingSpaceBeforeSign,
                ErrorKind.Formal.Punctuations.MissingSpaceAfterSign,
                ErrorKind.Formal.Punctuations.RequiredHardSpaceBeforeSign,
                ErrorKind.Formal.Punctuations.RequiredHardSpaceAfterSign,
                ErrorKind.Formal.Punctuations.WrongEndPunctuation,
                ErrorKind.Formal.Punctuations.NotEqualPunctuationCharacters,
                ErrorKind.Formal.Punctuations.LeadingSpaces,
                ErrorKind.Formal.Punctuations.TrailingSpaces,
                ErrorKind.Formal.Tags.DifferentTags,
                ErrorKind.Formal.Numbers.SpaceBetweenNumbersAndText,
                ErrorKind.Formal.Numbers.InvalidNumberRange,
                ErrorKind.Formal.Numbers.PossibleIncorrectNumberSign,
                ErrorKind.Formal.Numbers.IncorrectNumberSignSpaces,
                ErrorKind.Formal.Numbers.DifferentNumberSignsAmount,
                ErrorKind.Formal.Numbers.InconsistentNumbersInSourceAndTarget,
                ErrorKind.Formal.Numbers.InconsistentOrderOfNumbers,
                ErrorKind.Formal.Numbers.WrongSignsOrder,
                ErrorKind.Formal.Omissions.TargetIdenticalToSource
            }.OrderBy(x => x.Message).ToList();
        }

        private void SelectedRuleChanged()
        {
            if (SelectedIgnoreRule == null)
            {
                ElementaryEntries.Clear();
                return;
            }

            // Replaces the collection through the property setter, so change notification fires
            // and bound views switch to the selected rule's entries, matched by comparing
            // RuleId.Value with Id.Value.
            ElementaryEntries = _settingsService.Settings.CustomIgnore.IgnoreEntries.Value.Where(e => e.RuleId.Value == SelectedIgnoreRule.Id.Value).AsObservable();
        }

        private void AddIgnoreRule()
        {
            var rule = new CustomIgnoreRule();
            // Inserting at index 0 puts the new rule at the top. Selecting it rebuilds
            // ElementaryEntries before AddIgnoreEntry runs, so the new rule starts with one entry
            // that belongs to it.
            _settingsService.Settings.CustomIgnore.IgnoreRules.Value.Insert(0, rule);
            SelectedIgnoreRule = rule;
            AddIgnoreEntry();
        }

        private void RemoveIgnoreRule(CustomIgnoreRule rule)
        {
            _settingsService.Settings.CustomIgnore.IgnoreRules.Value.Remove(rule);

            // ToList takes a snapshot first, because RemoveIgnoreEntry removes items from the same
            // IgnoreEntries list and changing it during the enumeration would throw.
            foreach (var ruleEntry in _settingsService.Settings.CustomIgnore.IgnoreEntries.Value.Where(e => e.RuleId.Value == rule.Id.Value).ToList())
            {
                RemoveIgnoreEntry(ruleEntry);
            }
        }

        private void AddIgnoreEntry()
        {
            // The entry is appended to the end of the settings list but inserted at the top of the
            // visible collection, so the on-screen order differs from the stored order until the
            // rule is selected again.
            var ignoreEntry = new CustomIgnoreEntry(SelectedIgnoreRule.Id.Value);
            _settingsService.Settings.CustomIgnore.IgnoreEntries.Value.Add(ignoreEntry);
            ElementaryEntries.Insert(0, ignoreEntry);
        }

        private void RemoveIgnoreEntry(CustomIgnoreEntry entry)
        {
            // ObservableCollection.Remove returns false instead of throwing when the entry is
            // absent, such as an entry of a rule that is not selected being removed by
            // RemoveIgnoreRule.
            ElementaryEntries.Remove(entry);
            _settingsService.Settings.CustomIgnore.IgnoreEntries.Value.Remove(entry);
        }
    }
}
