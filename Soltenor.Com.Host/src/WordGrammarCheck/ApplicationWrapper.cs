using System;

namespace Soltenor.Com.Host.WordGrammarCheck
{
    /// <summary>
    /// Owns one hidden Word process started by late-bound COM; disposing it quits that process, so
    /// documents from CreateDocument must not be used after Dispose.
    /// </summary>
    class ApplicationWrapper : IDisposable
    {
        const string WordProgId = "Word.Application";

        readonly object _wordApplication;

        public ApplicationWrapper()
        {
            // Word.Application (WordProgId) through the interop coclass, which creates it by its
            // CLSID; the calls below stay late-bound.
            _wordApplication = new Microsoft.Office.Interop.Word.Application();

            _wordApplication.GetType().InvokeMember(
                "Visible",
                System.Reflection.BindingFlags.SetProperty,
                null,
                _wordApplication,
                new object[] { false });

            // Zero turns alerts off, so Word raises no dialog that could block a hidden instance
            // with no user to answer it.
            _wordApplication.GetType().InvokeMember(
                "DisplayAlerts",
                System.Reflection.BindingFlags.SetProperty,
                null,
                _wordApplication,
                new object[] { 0 });


            // Enables background grammar checking through the Options object, so text put into
            // documents gets checked. Each call binds on its target's own type.
            var options = _wordApplication.GetType().InvokeMember(
                    "Options",
                    System.Reflection.BindingFlags.GetProperty,
                    null,
                    _wordApplication,
                    new object[] { });
            options.GetType().InvokeMember(
                "CheckGrammarAsYouType",
                System.Reflection.BindingFlags.SetProperty,
                null,
                options,
                new object[] { true });
        }

        public object CreateDocument()
        {
            // Passes Visible=false as a named argument; the other Add parameters keep their
            // defaults, giving a hidden blank document. Each call binds on its target's own type.
            var documents = _wordApplication.GetType().InvokeMember(
                    "Documents",
                    System.Reflection.BindingFlags.GetProperty,
                    null,
                    _wordApplication,
                    new object[] { });
            return documents.GetType().InvokeMember(
                "Add",
                System.Reflection.BindingFlags.InvokeMethod,
                null,
                documents,
                new object[] { false },
                null,
                null,
                new[] { "Visible" });
        }

        public void Dispose()
        {
            // Quit failures are swallowed, so Dispose never throws even if Word has already
            // exited.
            try
            {
                if (_wordApplication != null)
                {
                    _wordApplication.GetType().InvokeMember(
                        "Quit",
                        System.Reflection.BindingFlags.InvokeMethod,
                        null,
                        _wordApplication,
                        new object[] { });
                }
            }
            catch
            {
            }
        }
    }
}
