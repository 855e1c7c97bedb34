/*
 * Runs the start-up-with-files path end to end through Ambiente.Elabora, with the real settings
 * file, converters and renaming rules. Each test first writes fresh settings with Ambiente.Scelte,
 * then builds its input in a new temporary folder: an EML written as text, a PNG, a PDF from
 * iTextSharp, or an MSG from MsgKit. After Elabora, each test checks the returned list of
 * messages, where empty means success, together with the files left in the folder or the PDF's
 * pages and metadata. Expected names follow RegoleNome.Nome, so under default settings they start
 * with today's date.
 */
using System.Drawing.Imaging;
using iTextSharp.text.pdf;
using MsgKit;

// I lavori dell'avvio con i file, attraverso Elaboratore.Elabora come lo chiama Main.
public class ElaboratoreTest
{
    /// <summary>
    /// the date prefix the tests expect when settings leave the date alone, worked out once when
    /// the class loads
    /// </summary>
    static readonly string Oggi = DateTime.Now.ToString("yyyy-MM-dd");

    /// <summary>
    /// the Subject header is what later shows up as the PDF Title, and the To display name as its
    /// Author; tipo lets a test swap in a multipart Content-Type while the headers stay the same
    /// </summary>
    static string Eml(string cartella, string nome, string corpo, string tipo = "text/html; charset=utf-8")
    {
        string percorso = Path.Combine(cartella, nome);
        // a blank CRLF line ends the headers, so everything after it is the body
        File.WriteAllText(percorso,
            "From: Mario Rossi <mario@esempio.it>\r\nTo: Ufficio Acquisti <acquisti@esempio.it>\r\n" +
            "Subject: Fattura di novembre\r\nDate: Tue, 10 Nov 2026 12:00:00 +0000\r\nMIME-Version: 1.0\r\n" +
            "Content-Type: " + tipo + "\r\n\r\n" + corpo + "\r\n");
        return percorso;
    }

    /// <summary>
    /// a solid-colour bitmap of exactly the given pixel size; the path is returned so the call can
    /// be nested straight into Elabora
    /// </summary>
    static string Png(string percorso, int larghezza, int altezza)
    {
        using var bmp = new Bitmap(larghezza, altezza);
        using (var g = Graphics.FromImage(bmp)) g.Clear(Color.SteelBlue);
        bmp.Save(percorso, ImageFormat.Png);
        return percorso;
    }

    /// <summary>
    /// one paragraph per page gives a PDF with exactly the given number of pages, which the
    /// page-count test adds up
    /// </summary>
    static byte[] PdfDiPagine(int pagine)
    {
        using var flusso = new MemoryStream();
        var documento = new iTextSharp.text.Document();
        PdfWriter.GetInstance(documento, flusso);
        documento.Open();
        for (int i = 0; i < pagine; i++)
        {
            documento.NewPage();
            documento.Add(new iTextSharp.text.Paragraph("Pagina " + (i + 1)));
        }
        // Close writes out the finished PDF; ToArray still works on a MemoryStream after it is
        // closed
        documento.Close();
        return flusso.ToArray();
    }

    [Fact]
    public void UnEmlDiventaIlPdfConDataNomeTitoloEAutore()
    {
        Ambiente.Scelte(s => s);
        string cartella = Ambiente.NuovaCartella();
        Eml(cartella, "Posta.eml", "<html><body><p>Buongiorno</p></body></html>");

        // an empty list of messages means the file was handled
        Assert.Empty(Ambiente.Elabora(Path.Combine(cartella, "Posta.eml")));

        using var pdf = new PdfReader(Path.Combine(cartella, Oggi + " Posta.pdf"));
        Assert.Equal("Fattura di novembre", pdf.Info["Title"]);
        Assert.Equal("Ufficio Acquisti", pdf.Info["Author"]);
    }

    [Fact]
    public void UnMsgConLaDataDellEmailPrendeLaDataDiInvio()
    {
        // only UsaDataEmail changes, so the name takes its date from the message instead of today
        Ambiente.Scelte(s => s with { UsaDataEmail = true });
        string cartella = Ambiente.NuovaCartella();
        string msg = Path.Combine(cartella, "Ordine.msg");
        using (var email = new Email(new Sender("mario@esempio.it", "Mario Rossi"), "Ordine"))
        {
            email.Recipients.AddTo("acquisti@esempio.it", "Acquisti");
            email.BodyHtml = "<html><body><p>Ordine 42</p></body></html>";
            // noon UTC keeps the same calendar day in any time zone up to twelve hours away, so
            // the expected name holds wherever the test runs
            email.SentOn = new DateTime(2025, 3, 14, 12, 0, 0, DateTimeKind.Utc);
            email.Save(msg);
        }

        Assert.Empty(Ambiente.Elabora(msg));

        Assert.True(File.Exists(Path.Combine(cartella, "2025-03-14 Ordine.pdf")));
    }

    [Fact]
    public void ConGliAllegatiUnEmailDiventaUnSoloPdfConTutteLePagine()
    {
        Ambiente.Scelte(s => s with { AccodaAllegati = true });
        string cartella = Ambiente.NuovaCartella();
        // the image is made in another folder, so the email's folder holds only the EML before the
        // run
        byte[] png = File.ReadAllBytes(Png(Path.Combine(Ambiente.NuovaCartella(), "foto.png"), 200, 100));
        // three parts split by the boundary "confine": the HTML body, then the image and a
        // two-page PDF as base64 attachments; "--confine--" closes the message
        string corpo =
            "--confine\r\nContent-Type: text/html; charset=utf-8\r\n\r\n<html><body><p>In allegato</p></body></html>\r\n" +
            "--confine\r\nContent-Type: image/png; name=\"foto.png\"\r\nContent-Disposition: attachment; filename=\"foto.png\"\r\n" +
            "Content-Transfer-Encoding: base64\r\n\r\n" + Convert.ToBase64String(png) + "\r\n" +
            "--confine\r\nContent-Type: application/pdf; name=\"doc.pdf\"\r\nContent-Disposition: attachment; filename=\"doc.pdf\"\r\n" +
            "Content-Transfer-Encoding: base64\r\n\r\n" + Convert.ToBase64String(PdfDiPagine(2)) + "\r\n--confine--";
        string eml = Eml(cartella, "Con allegati.eml", corpo, "multipart/mixed; boundary=\"confine\"");

        Assert.Empty(Ambiente.Elabora(eml));

        // il corpo, l'immagine e le due pagine del PDF; i metadati restano dopo l'unione
        using var pdf = new PdfReader(Path.Combine(cartella, Oggi + " Con allegati.pdf"));
        Assert.Equal(4, pdf.NumberOfPages);
        Assert.Equal("Fattura di novembre", pdf.Info["Title"]);
    }

    [Fact]
    public void UnImmagineDiventaUnaPaginaDellaSuaMisura()
    {
        Ambiente.Scelte(s => s);
        string cartella = Ambiente.NuovaCartella();

        // a 300 by 120 pixel image is expected to give a single page 300 wide and 120 high
        Assert.Empty(Ambiente.Elabora(Png(Path.Combine(cartella, "foto.png"), 300, 120)));

        using var pdf = new PdfReader(Path.Combine(cartella, Oggi + " foto.pdf"));
        Assert.Equal(1, pdf.NumberOfPages);
        Assert.Equal(300, pdf.GetPageSize(1).Width);
        Assert.Equal(120, pdf.GetPageSize(1).Height);
    }

    [Fact]
    public void UnPdfPrendeIlModelloInUsoEIlSecondoUnNumero()
    {
        var modello = new RenamingRule { Prefix = "ACME-", Suffix = "-pagata" };
        // the rule is both listed and made active, so Nome uses its prefix and suffix instead of
        // the date
        Ambiente.Scelte(s => s with { UsaModello = true, ModelloAttivoId = modello.Id, ModelliRidenominazione = [modello] });
        string cartella = Ambiente.NuovaCartella();
        string pdf = Path.Combine(cartella, "Fattura.pdf");

        File.WriteAllBytes(pdf, PdfDiPagine(1));
        Assert.Empty(Ambiente.Elabora(pdf));
        // the source is written again because the first run leaves only its renamed output in the
        // folder
        File.WriteAllBytes(pdf, PdfDiPagine(1));
        Assert.Empty(Ambiente.Elabora(pdf));

        // the second output finds the first name taken and gets " (2)", as PrimoLibero does
        Assert.Equal(
            new[] { "ACME-Fattura-pagata (2).pdf", "ACME-Fattura-pagata.pdf" },
            Directory.GetFiles(cartella).Select(Path.GetFileName).OrderBy(n => n));
    }

    [Fact]
    public void UnFormatoNonSupportatoDaIlMessaggioENonLasciaFile()
    {
        Ambiente.Scelte(s => s);
        string cartella = Ambiente.NuovaCartella();
        string zip = Path.Combine(cartella, "archivio.zip");
        File.WriteAllText(zip, "zip");

        // the only message is the unsupported-format text built with the file's path, and the
        // folder is left holding just the original file
        Assert.Equal(new[] { Testi.Dai("formato_non_supportato", zip) }, Ambiente.Elabora(zip));
        Assert.Equal(new[] { zip }, Directory.GetFiles(cartella));
    }

    [Fact]
    public void ConEntrambeLeOpzioniSpenteNonSiToccaNulla()
    {
        Ambiente.Scelte(s => s with { ConversionePdf = false, Rinomina = false });
        string cartella = Ambiente.NuovaCartella();
        string png = Png(Path.Combine(cartella, "foto.png"), 10, 10);

        // only the start of the message is checked
        Assert.StartsWith(Testi.Dai("niente_attivo"), Assert.Single(Ambiente.Elabora(png)));
        Assert.Equal(new[] { png }, Directory.GetFiles(cartella));
    }
}
