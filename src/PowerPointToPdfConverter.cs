using System;
using System.Runtime.InteropServices;

/// <summary>
/// Converts PowerPoint files to PDF.
/// </summary>
public static class PowerPointToPdfConverter
{
    /// <summary>
    /// Saves a PowerPoint presentation as PDF.
    /// Uses late binding (dynamic) to drive the PowerPoint COM objects, so no interop assembly is required.
    /// </summary>
    /// <param name="pptPath">Path to the presentation file in ppt/pptx format.</param>
    /// <param name="pdfPath">Path that the PDF file will be output to.</param>
    /// <exception cref="Exception">If PowerPoint is not installed.</exception>
    public static void Save(string pptPath, string pdfPath)
    {
        const int SAVE_PDF = 32;
        const int IGNORE_MACROS = 3;
        const int FORCE_BACKGROUND = 1;
        const int READING_ONLY = -1;

        // Get the runtime type of the PowerPoint object.
        Type? pptType = Type.GetTypeFromProgID("PowerPoint.Application");
        // Checked before any work is queued, so a missing PowerPoint fails at once in the caller.
        if (pptType == null)
        {
            throw new Exception("Impossibile avviare la conversione: Microsoft PowerPoint non sembra essere installato su questo computer.");
        }

        LavoroOffice.Esegui(pdfPronto =>
        {
            dynamic? ppt = null;
            dynamic? pres = null;
            dynamic? pptPresentations = null;
            bool pdfMake = false;
            try
            {
                ppt = Activator.CreateInstance(pptType);
                // Each setting is wrapped on its own, so a rejected property does not stop the
                // conversion.
                try { ppt.DisplayAlerts = FORCE_BACKGROUND; }
                catch { /* Ignore PowerPoint COM errors for alerts setting. */ }
                try { ppt.AutomationSecurity = IGNORE_MACROS; }
                catch { /* Ignore Office COM errors for security setting. */ }

                pptPresentations = ppt.Presentations;

                string presentationString = $"{pptPath}::-::";
                pres = pptPresentations.Open(FileName: presentationString, ReadOnly: READING_ONLY, Untitled: 0, WithWindow: 0);

                pres.SaveAs(FileName: pdfPath, FileFormat: SAVE_PDF);

                // Set only after SaveAs returns without throwing, so the ready signal is never
                // raised for a failed conversion.
                pdfMake = true;
            }
            finally
            {
                // Close the presentation if it was opened.
                if (pres != null)
                {
                    try { pres.Close(); }
                    catch { /* Ignore PowerPoint COM errors. */ }
                }

                // Close PowerPoint only if no presentations remain open.
                bool presentationsOpen = true;
                // Starts as true so that if Count cannot be read, PowerPoint is left running
                // rather than quit while other presentations may be open.
                try { presentationsOpen = pptPresentations != null && (int)pptPresentations.Count > 0; }
                catch { /* Ignore PowerPoint COM errors. */ }
                // Quit runs only when ppt was created and no presentation remains, so a PowerPoint
                // instance the user is working in is not closed under them.
                if (ppt != null && !presentationsOpen)
                {
                    try { ppt.Quit(); }
                    catch { /* Ignore PowerPoint COM errors. */ }
                }

                // Announce the PDF is ready.
                if (pdfMake)
                {
                    pdfPronto();
                }
                
                // Release COM objects created during processing.
                foreach (object? comObj in new object?[] { pres, pptPresentations, ppt } )
                {
                    // Released in this order after Quit, and only after pdfPronto has run, so the
                    // callback sees the file before the COM references are dropped; null entries
                    // are skipped.
                    try { if (comObj != null) Marshal.ReleaseComObject(comObj); }
                    catch { /* Ignore Runtime COM release errors. */ }
                }
            }
        });
    }
}
