/*
 * Holds no data, so only its type can tell receivers what it means.
 */
namespace Soltenor.Terminology.WordForms {
    public class WordFormEditorClosed {
    }
}
