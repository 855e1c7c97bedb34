/*
 * Wraps one image in a single-page PDF with iTextSharp, sizing the page to the bitmap's pixel
 * width and height with zero margins.
 */
using System.Drawing;
using System.IO;
using iTextSharp.text;
using iTextSharp.text.pdf;

public static class ImageToPdfConverter
{
    public static void Save(string imagePath, string pdfPath)
    {
        // Prendo le dimensioni della immagine
        using (var bmp = new Bitmap(imagePath))
        {
            // An 800x600 image gives an 800x600 page.
            iTextSharp.text.Rectangle pageSize = new iTextSharp.text.Rectangle(0, 0, bmp.Width, bmp.Height);

            using (var fs = new FileStream(pdfPath, FileMode.Create))
            {
                var doc = new Document(pageSize, 0, 0, 0, 0);
                PdfWriter writer = PdfWriter.GetInstance(doc, fs);
                writer.SetFullCompression(); // riduce la dimensione del PDF
                // Open must come before Add, and Close writes the PDF out before the using block
                // disposes the stream.
                doc.Open();

                // Aggiungi l'immagine a dimensione piena
                iTextSharp.text.Image img = iTextSharp.text.Image.GetInstance(imagePath);
                doc.Add(img);

                doc.Close();
            }
        }
    }
}
