/*
 * Converts a Word document to PDF through a hidden Word instance driven by COM late binding. The
 * source is opened read-only and saved in PDF format. The work runs inside LavoroOffice.Esegui,
 * and the callback it passes in is invoked only after a successful save, once Word has been
 * closed.
 */
using System;

/// <summary>
/// Converte un documento Word in PDF tramite automazione di Microsoft Word.
/// </summary>
public static class WordToPdfConverter
{
    public static void Save(string wordPath, string pdfPath)
    {
        Type wordType = Type.GetTypeFromProgID("Word.Application");
        // Fails before any COM object is created when the Word ProgID is not registered.
        if (wordType == null)
        {
            throw new Exception("Impossibile avviare la conversione: Microsoft Word non sembra essere installato su questo computer.");
        }

        LavoroOffice.Esegui(pdfPronto =>
        {
            dynamic wordApp = null;
            dynamic doc = null;
            dynamic documenti = null;
            bool congedato = false;

            // Closes the document and quits Word at most once. It runs on success before pdfPronto
            // and again from finally, where the flag makes the repeat call do nothing. Each call
            // is wrapped so that a COM failure cannot hide the original exception or skip quitting
            // Word.
            void Congeda()
            {
                if (congedato)
                {
                    return;
                }
                congedato = true;

                if (doc != null)
                {
                    try
                    {
                        doc.Close(SaveChanges: 0);
                    }
                    catch
                    {
                    }
                }

                if (wordApp != null)
                {
                    try
                    {
                        wordApp.Quit(SaveChanges: 0);
                    }
                    catch
                    {
                    }
                }
            }

            try
            {
                wordApp = Activator.CreateInstance(wordType);
                wordApp.Visible = false;
                wordApp.DisplayAlerts = 0;
                try
                {
                    // Macro disabilitate
                    wordApp.AutomationSecurity = 3;
                }
                catch
                {
                }

                // Documents is held in its own variable so it can be handed to Libera in finally
                // along with the document and the application.
                documenti = wordApp.Documents;
                doc = documenti.Open(FileName: wordPath, ReadOnly: true, PasswordDocument: "-", WritePasswordDocument: "-", AddToRecentFiles: false, Visible: false);

                // Formato PDF
                doc.SaveAs2(FileName: pdfPath, FileFormat: 17);

                Congeda();
                pdfPronto();
            }
            finally
            {
                Congeda();
                LavoroOffice.Libera(doc, documenti, wordApp);
            }
        });
    }
}
