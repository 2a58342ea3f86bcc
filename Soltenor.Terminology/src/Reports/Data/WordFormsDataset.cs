using System.Data;

namespace Soltenor.Terminology.Reports.Data
{
    public static class WordFormsDataset
    {
        /// <summary>
        /// The rows of the word-forms export, in the column order the word-forms import reads back:
        /// case label, language English name, base word, correct forms, incorrect forms.
        /// </summary>
        public class WordFormsDataTable : DataTable
        {
            public WordFormsDataTable() : base("WordForms")
            {
                Columns.Add("Case", typeof(string));
                Columns.Add("Language", typeof(string));
                Columns.Add("Word", typeof(string));
                Columns.Add("Forms", typeof(string));
                Columns.Add("IncorrectForms", typeof(string));
            }

            public DataRow AddWordFormsRow(string caseSensitivity, string language, string word, string forms, string incorrectForms)
            {
                return Rows.Add(caseSensitivity, language, word, forms, incorrectForms);
            }
        }
    }
}
