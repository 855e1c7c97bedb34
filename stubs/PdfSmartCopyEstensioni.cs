// Stand-in: iTextSharp.LGPLv2.Core, che qui prende il posto di iTextSharp 5, non ha
// PdfCopy.AddDocument(PdfReader). Questo membro copia ogni pagina del lettore, in ordine.
namespace iTextSharp.text.pdf;

public static class PdfSmartCopyEstensioni
{
    public static void AddDocument(this PdfSmartCopy copia, PdfReader lettore)
    {
        for (int pagina = 1; pagina <= lettore.NumberOfPages; pagina++)
            copia.AddPage(copia.GetImportedPage(lettore, pagina));
    }
}
