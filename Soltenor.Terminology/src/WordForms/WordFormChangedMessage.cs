/*
 * Event-bus message carrying a changed word form and its sender. TerminologyPart rechecks the
 * units linked to that form.
 */
using Soltenor.Terminology.WordForms.Models;

namespace Soltenor.Terminology.WordForms {
    public class WordFormChangedMessage {
        public WordForm ChangedWordForm { get; private set; }
        public object Sender { get; private set; }

        public WordFormChangedMessage(WordForm changedWordForm, object sender) {
            ChangedWordForm = changedWordForm;
            Sender = sender;
        }
    }
}
