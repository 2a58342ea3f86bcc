using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Soltenor.Core.Mvvm;
using Soltenor.Core.Prism.Commands;
using Resx = Soltenor.Core.Resources;

namespace Soltenor.Core.AppSettings.ViewModels.Measurements
{
    /// <summary>
    /// One language's symbol cell in a <see cref="MeasurementUnitRowViewModel"/>:
    /// either the unit's own symbols for that language or - when the unit has none of
    /// its own - the unit's default symbols, shown as "↩ &lt;symbol&gt;".
    /// </summary>
    public class SymbolCellViewModel : ViewModelBase
    {
        /// <summary>
        /// Prefix of the ghost text that marks the inherited default symbols.
        /// </summary>
        private const string InheritedMarker = "↩ ";

        /// <summary>
        /// The unit line this cell belongs to.
        /// </summary>
        private readonly MeasurementUnitRowViewModel _row;

        /// <summary>
        /// The unit's own value for this language; <c>null</c> when the symbol is
        /// inherited from the unit's default.
        /// </summary>
        private List<string> _own;

        /// <summary>
        /// The display name of this cell's language.
        /// </summary>
        public string LanguageName { get; private set; }

        /// <summary>
        /// Clears the cell's own value so that the unit's default symbols are inherited.
        /// </summary>
        public ICommand UseDefaultCommand { get; private set; }

        /// <summary>
        /// Copies the unit's default symbols into the cell's own value (makes the symbol
        /// explicit while keeping visible what it was).
        /// </summary>
        public ICommand CopyDefaultCommand { get; private set; }

        /// <summary>
        /// Copies the cell's own symbols into the unit's default and clears the cell's
        /// own value.
        /// </summary>
        public ICommand SetAsDefaultCommand { get; private set; }

        /// <summary>
        /// Initialises a new cell over its row.
        /// </summary>
        /// <param name="row">The hosting unit line.</param>
        /// <param name="languageName">The display name of the cell's language.</param>
        /// <param name="own">The unit's own symbols for this language, or <c>null</c>.</param>
        internal SymbolCellViewModel(MeasurementUnitRowViewModel row, string languageName, List<string> own)
        {
            _row = row;
            LanguageName = languageName ?? string.Empty;
            // An empty list is treated as no own value, so a cell never holds an own value of zero
            // symbols and State can only be Own when there is at least one symbol.
            _own = own != null && own.Count > 0 ? own : null;

            // Normalizing is pointless here since null never equals a non-null default, but it
            // keeps the call uniform with the setters.
            UseDefaultCommand = new RelayCommand(() => SetOwn(null, true), null);
            // The default is copied with ToList so later edits to the default list cannot change
            // this cell's own value through a shared reference; normalize is false so the copy
            // stays own even though it equals the default.
            CopyDefaultCommand = new RelayCommand(() => SetOwn(_row.Default.ToList(), false), null);
            SetAsDefaultCommand = new RelayCommand(SetAsDefault, null);
        }

        /// <summary>
        /// Gets the unit's own symbols for this language; <c>null</c> = inherited.
        /// </summary>
        public List<string> OwnValue { get { return _own; } }

        /// <summary>
        /// Gets a value indicating whether the unit has its own symbols for this language;
        /// when <c>false</c>, the symbols are inherited from the unit's default.
        /// </summary>
        public bool HasOwnValue { get { return _own != null; } }

        /// <summary>
        /// Gets the symbols in effect for this language - the unit's own ones, falling
        /// back to the unit's default.
        /// </summary>
        public List<string> Effective { get { return _own ?? _row.Default; } }

        /// <summary>
        /// Gets how this cell is filled, driving what is shown in it.
        /// </summary>
        public SymbolCellState State
        {
            get
            {
                if (_own != null)
                {
                    return SymbolCellState.Own;
                }

                // With no own value and an empty default the cell has nothing to show, which is a
                // separate state from inheriting.
                return _row.HasDefault ? SymbolCellState.Inherited : SymbolCellState.None;
            }
        }

        /// <summary>
        /// Gets or sets the unit's own symbols rendered as text; <c>null</c> while the
        /// symbols are inherited or there is no default.
        /// </summary>
        public string OwnText
        {
            get { return _own != null ? Format(_own) : null; }
            // Assigning blank text parses to null and so returns the cell to inheriting.
            set { SetOwn(Parse(value), true); }
        }

        /// <summary>
        /// Gets or sets the cell's text content for the editing template - the effective
        /// symbols, empty while there is no default either.
        /// </summary>
        public string EditText
        {
            // In the None state this returns null rather than an empty string, so the editing
            // template starts blank instead of showing the "no default" hint.
            get { return State == SymbolCellState.None ? null : EffectiveText; }
            set { SetOwn(Parse(value), true); }
        }

        /// <summary>
        /// Gets the marker applied around an inherited cell's value (the editor wraps it
        /// as <c>↩ value</c>); <c>null</c> for an own cell, which takes the value verbatim.
        /// </summary>
        public string DisplayFormat
        {
            // A composite format string: with a default of "km" an inherited cell renders as "↩
            // km".
            get { return State == SymbolCellState.Inherited ? InheritedMarker + "{0}" : null; }
        }

        /// <summary>
        /// Gets the effective symbols rendered as text, regardless of whether they are the
        /// unit's own or inherited.
        /// </summary>
        public string EffectiveText { get { return Format(Effective); } }

        /// <summary>
        /// Gets the ghost text shown in an empty cell (the inherited default, or the
        /// "no default" hint); an own cell shows its symbol as text, so it has none.
        /// </summary>
        public string GhostText
        {
            get
            {
                switch (State)
                {
                    // For a default of ["m", "metre"] this yields "↩ m, metre".
                    case SymbolCellState.Inherited: return InheritedMarker + Format(_row.Default);
                    case SymbolCellState.None: return Resx.Common.UnitGhostNone;
                    default: return string.Empty;
                }
            }
        }

        /// <summary>
        /// Gets the tooltip explaining where the cell's symbols come from.
        /// </summary>
        public string StateTooltip
        {
            get
            {
                switch (State)
                {
                    case SymbolCellState.Inherited:
                        return string.Format(Resx.Common.UnitCellInheritedTooltip, Format(_row.Default), LanguageName);
                    case SymbolCellState.None:
                        return string.Format(Resx.Common.UnitCellNoneTooltip, LanguageName);
                    default:
                        return string.Format(Resx.Common.UnitCellOwnTooltip, LanguageName);
                }
            }
        }

        /// <summary>
        /// Sets the unit's own symbols for this language and propagates the result.
        /// </summary>
        /// <param name="values">The own symbols; <c>null</c> or empty means inherited.</param>
        /// <param name="normalize">
        /// When <c>true</c>, an own value equal to the unit's default collapses back to
        /// inherited; the copy-default command passes <c>false</c> to keep an explicit
        /// copy of the default.
        /// </param>
        internal void SetOwn(List<string> values, bool normalize = true)
        {
            // Empty is collapsed first so the equality checks below compare null with null rather
            // than an empty list with null.
            if (values != null && values.Count == 0)
            {
                values = null;
            }

            // Early exit before normalizing avoids raising notifications and reporting a change
            // when the text did not actually change.
            if (SameSymbols(values, _own))
            {
                return;
            }

            // Ordinal, order-sensitive comparison: ["m", "M"] differs from ["M", "m"], so a
            // reordered default stays own.
            if (normalize && values != null && SameSymbols(values, _row.Default))
            {
                // An own value equal to the default would freeze it, so such values
                // inherit.
                values = null;
            }

            // Checked again because normalizing may have turned the value into null while the cell
            // was already inheriting.
            if (SameSymbols(values, _own))
            {
                return;
            }

            // Notifications are raised before the row reports the change, so anything reacting to
            // the report reads the updated cell properties.
            _own = values;
            RaiseAll();
            _row.NotifyChanged();
        }

        /// <summary>
        /// Reacts to the unit's default having changed: inherited cells show the new
        /// default. Notifications only; never writes back.
        /// </summary>
        internal void OnDefaultChanged()
        {
            RaiseAll();
        }

        /// <summary>
        /// Promotes the cell's own symbols to the unit's default; the cell then inherits
        /// them.
        /// </summary>
        private void SetAsDefault()
        {
            if (_own == null)
            {
                return;
            }

            // The own list is handed to the row as its new default; clearing the cell afterwards
            // drops this cell's reference, so the list is not shared between the two.
            List<string> value = _own;
            _row.SetDefault(value);
            // Normalize does not matter here because null is passed; the cell now inherits the
            // value it just promoted.
            SetOwn(null);
        }

        /// <summary>
        /// Raises the notifications for everything derived from the effective symbols.
        /// </summary>
        private void RaiseAll()
        {
            OnPropertyChanged(nameof(OwnValue));
            OnPropertyChanged(nameof(HasOwnValue));
            OnPropertyChanged(nameof(Effective));
            OnPropertyChanged(nameof(EffectiveText));
            OnPropertyChanged(nameof(State));
            OnPropertyChanged(nameof(OwnText));
            OnPropertyChanged(nameof(EditText));
            OnPropertyChanged(nameof(DisplayFormat));
            OnPropertyChanged(nameof(GhostText));
            OnPropertyChanged(nameof(StateTooltip));
        }

        /// <summary>
        /// Formats a symbol list as text (', '-separated).
        /// </summary>
        /// <param name="values">The symbols; may be <c>null</c>.</param>
        /// <returns>The text, or an empty string.</returns>
        public static string Format(List<string> values)
        {
            return values != null ? string.Join(", ", values) : string.Empty;
        }

        /// <summary>
        /// Parses a cell's text into symbols: split on commas, whitespace collapsed and
        /// trimmed, empty entries dropped. No syntax validation - the editor accepts any
        /// nonblank text.
        /// </summary>
        /// <param name="text">The cell text; may be <c>null</c>.</param>
        /// <returns>The symbols, or <c>null</c> for nothing (blank text).</returns>
        public static List<string> Parse(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }

            // "  km ,, k  m" parses to ["km", "k m"]: inner whitespace runs become one space and
            // empty pieces are dropped.
            List<string> values = text
                .Split(',')
                .Select(v => Whitespace.Replace(v, " ").Trim())
                .Where(v => v.Length > 0)
                .ToList();

            // Text of only commas and spaces, such as " , ", yields no symbols and so counts as
            // blank.
            return values.Count > 0 ? values : null;
        }

        /// <summary>
        /// Gets a value indicating whether two symbol sequences are equal, in order.
        /// </summary>
        /// <param name="a">The first sequence, possibly <c>null</c>.</param>
        /// <param name="b">The second one, possibly <c>null</c>.</param>
        /// <returns><c>true</c> when the sequences are equal element-wise.</returns>
        public static bool SameSymbols(List<string> a, List<string> b)
        {
            if (a == null || b == null)
            {
                // Null equals only null; an empty list is not treated as null here, which is why
                // callers collapse empties first.
                return a == null && b == null;
            }

            return a.SequenceEqual(b, StringComparer.Ordinal);
        }

        /// <summary>
        /// Matches runs of whitespace inside a symbol (collapsed to one space by the
        /// parser).
        /// </summary>
        private static readonly Regex Whitespace = new Regex("\\s+", RegexOptions.Compiled);
    }
}
