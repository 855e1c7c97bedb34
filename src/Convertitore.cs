/* Questo file riceve un file e sceglie il convertitore da usare in base all'estensione */
using System;
using System.IO;

/// <summary>
/// Picks a converter from the file extension alone; file contents are never inspected before
/// dispatch.
/// </summary>
public static class Convertitore
{
    /// <summary>Converte "input" in PDF ("output"), scegliendo il convertitore in base all'estensione.
    /// Se "emailGiaCaricata" non è nullo, non la ricarica da disco.</summary>
    /// <returns>true se l'estensione era supportata</returns>
    public static bool Converti(string input, string output, EmailModel emailGiaCaricata = null, bool includiAllegati = false, int profondita = 0)
    {
        // Lowercasing makes the match case-insensitive, so ".PDF"-style uppercase extensions still
        // hit the cases below.
        string ext = Path.GetExtension(input).ToLowerInvariant();

        switch (ext)
        {
            // --- Email
            case ".msg":
            case ".eml":
                // A caller-supplied email is reused and its temporary files stay the caller's to
                // delete; only an email loaded here is cleaned up in the finally.
                var emailModel = emailGiaCaricata ?? EmailReader.Load(input);
                try { PdfGenerator.Save(emailModel, output, includiAllegati, profondita); }
                finally { if (emailGiaCaricata == null) emailModel.EliminaTemporanei(); }
                return true;

            // --- Immagini: si inseriscono nel PDF con iTextSharp
            case ".jpg": case ".png": case ".bmp": case ".gif":
            case ".tif": case ".jpeg": case ".tiff": case ".jfif":
                ImageToPdfConverter.Save(input, output);
                return true;

            // --- Word
            case ".txt": case ".doc": case ".dot": case ".rtf":
            case ".odt": case ".docx": case ".docm": case ".dotx":
                WordToPdfConverter.Save(input, output);
                return true;

            // --- PowerPoint
            case ".ppt": case ".odp": case ".pptx": case ".pptm":
            case ".potx": case ".ppsx":
                PowerPointToPdfConverter.Save(input, output);
                return true;

            // --- Excel
            case ".ods": case ".xls": case ".csv": case ".xltx":
            case ".xlsx": case ".xlsm": case ".xlsb":
                ExcelToPdfConverter.Save(input, output);
                return true;

            // Unsupported extensions return false without writing any output, so the caller
            // decides what to do.
            default:
                return false; // estensione non supportata
        }
    }
}
