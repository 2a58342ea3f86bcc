/*
 * Message carrying the updated word forms. The list reference is stored as given, not copied.
 */
using System.Collections.Generic;
using Soltenor.Terminology.WordForms.Models;

namespace Soltenor.Terminology.WordForms {
    public class WordFormsDatabaseChangedMessage {
        public List<WordForm> UpdatedForms { get; private set; }

        public WordFormsDatabaseChangedMessage(List<WordForm> updatedForms) {
            UpdatedForms = updatedForms;
        }
    }
}
