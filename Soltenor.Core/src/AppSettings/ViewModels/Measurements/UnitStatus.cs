namespace Soltenor.Core.AppSettings.ViewModels.Measurements
{
    /// <summary>
    /// One problem finding on a unit line - rendered in the editor's status column.
    /// </summary>
    public sealed class UnitStatus
    {
        /// <summary>
        /// Gets the kind of the finding.
        /// </summary>
        public UnitStatusKind Kind { get; private set; }

        /// <summary>
        /// Gets the severity of the finding.
        /// </summary>
        public UnitStatusSeverity Severity { get; private set; }

        /// <summary>
        /// Gets the diagnostic message.
        /// </summary>
        public string Message { get; private set; }

        /// <summary>
        /// Initialises a new problem finding.
        /// </summary>
        /// <param name="kind">The kind of the finding.</param>
        /// <param name="severity">The severity of the finding.</param>
        /// <param name="message">The diagnostic message.</param>
        public UnitStatus(UnitStatusKind kind, UnitStatusSeverity severity, string message)
        {
            // Severity is compared by the row to pick the worst finding and to order the tooltip,
            // so its enum order defines rank.
            Kind = kind;
            Severity = severity;
            Message = message;
        }
    }
}
