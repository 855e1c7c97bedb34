/*
 * Exports a workbook to PDF by driving an installed Excel through late-bound COM, inside
 * LavoroOffice.Esegui so the work runs on its own thread under the shared concurrency limit. The
 * callback opens the file read-only, exports it, then closes and releases Excel through Congeda
 * before calling pdfPronto, so the ready signal comes only after teardown.
 */
using System;
using System.Runtime.InteropServices;

public static class ExcelToPdfConverter
{
    /// <summary>
    /// Converte il foglio di Excel in PDF.
    /// </summary>
    public static void Save(string excelPath, string pdfPath)
    {
        // Fails before any thread or semaphore slot is taken when Excel is not registered.
        Type excelType = Type.GetTypeFromProgID("Excel.Application");
        if (excelType == null)
            throw new Exception("Impossibile avviare la conversione: Microsoft Excel non sembra essere installato su questo computer.");

        LavoroOffice.Esegui(pdfPronto =>
        {
            dynamic excelApp = null;
            dynamic workbook = null;
            dynamic workbooks = null;
            bool congedato = false;
            try
            {
                excelApp = Activator.CreateInstance(excelType);
                excelApp.Visible = false;
                excelApp.DisplayAlerts = false;

                // Wrapped in an empty catch so that failing to set this property does not stop the
                // conversion.
                try { excelApp.AutomationSecurity = 3; } catch { }

                workbooks = excelApp.Workbooks;

                workbook = workbooks.Open(
                    Filename: excelPath,
                    ReadOnly: true,
                    Password: "-",
                    WriteResPassword: "-",
                    AddToMru: false,
                    UpdateLinks: 0);

                workbook.ExportAsFixedFormat(
                    Type: 0,
                    Filename: pdfPath);

                // The flag set inside Congeda makes the second call in finally do nothing.
                Congeda();
                pdfPronto();
            }
            finally
            {
                Congeda();
            }

            // Each step has its own empty catch, so one failing close or release does not skip the
            // rest.
            void Congeda()
            {
                if (congedato) return;
                congedato = true;

                if (workbook != null) { try { workbook.Close(SaveChanges: false); } catch { } }
                if (excelApp != null) { try { excelApp.Quit(); } catch { } }
                foreach (object oggetto in new object[] { workbook, workbooks, excelApp })
                {
                    try { if (oggetto != null) Marshal.ReleaseComObject(oggetto); } catch { }
                }
            }
        });
    }
}
