using System.Reflection;
using System.Text;
using System.Threading;
using MsgKit;

// La Drop Zone, attraverso la sua gestione del rilascio con un DataObject fatto dalla prova.
public class DropZoneTest
{
    /// <summary>
    /// OnDragDrop is not public, so it is called by reflection, with no real drag.
    /// </summary>
    static void Rilascia(Form finestra, DataObject dati) =>
        typeof(DropZoneForm).GetMethod("OnDragDrop", BindingFlags.NonPublic | BindingFlags.Instance)!
            .Invoke(finestra, new object[] { new DragEventArgs(dati, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy) });

    static IEnumerable<string> Scritte(Form finestra) => Ambiente.Controlli(finestra).OfType<Label>().Select(l => l.Text);

    /// <summary>
    /// A status line is the "stato" text wrapped around the message.
    /// </summary>
    static string Stato(string chiave, params object[] valori) => Testi.Dai("stato", Testi.Dai(chiave, valori));

    // FILEGROUPDESCRIPTORW con un solo elemento, il nome dopo i primi 72 byte del suo FILEDESCRIPTORW
    static MemoryStream Descrittore(string nome)
    {
        // There are 4 bytes for the count, then one 592-byte FILEDESCRIPTORW. The name starts at 4
        // + 72 = 76, and the zeros after it end the string.
        var descrittore = new byte[4 + 592];
        // The count is one; every other field stays zero.
        descrittore[0] = 1;
        Encoding.Unicode.GetBytes(nome).CopyTo(descrittore, 4 + 72);
        return new MemoryStream(descrittore);
    }

    // la finestra resta viva mentre il gruppo lavora in sottofondo
    static void Aspetta(Func<bool> fatto)
    {
        // After 90 seconds the assert fails, so the test does not hang.
        DateTime limite = DateTime.Now.AddSeconds(90);
        while (!fatto() && DateTime.Now < limite)
        {
            // DoEvents lets the form run the work its background task hands back to the UI thread.
            Application.DoEvents();
            Thread.Sleep(20);
        }
        Assert.True(fatto());
    }

    [Fact]
    public void IFileRilasciatiSiElaboranoEQuelliArrivatiNelFrattempoAspettanoInCoda()
    {
        Ambiente.Scelte(s => s);
        string cartella = Ambiente.NuovaCartella();
        string eml = Path.Combine(cartella, "Posta.eml");
        File.WriteAllText(eml, "From: a@esempio.it\r\nTo: b@esempio.it\r\nSubject: Prova\r\nContent-Type: text/html\r\n\r\n<p>Ciao</p>\r\n");
        string png = Path.Combine(cartella, "foto.png");
        using (var bmp = new Bitmap(40, 30)) bmp.Save(png);
        using var principale = new Finestra();
        using var zona = new DropZoneForm(principale);

        Rilascia(zona, new DataObject(DataFormats.FileDrop, new[] { eml }));
        // This second drop arrives while the first is still working, so it waits in the queue.
        Rilascia(zona, new DataObject(DataFormats.FileDrop, new[] { png }));
        Assert.Contains(Testi.Dai("file_in_coda", 1), Scritte(zona));

        string oggi = DateTime.Now.ToString("yyyy-MM-dd");
        // The queued png finishes last, so once it exists the eml is already done.
        Aspetta(() => File.Exists(Path.Combine(cartella, oggi + " foto.pdf")) && Scritte(zona).Contains(Stato("stato_fatto", 1)));
        Assert.True(File.Exists(Path.Combine(cartella, oggi + " Posta.pdf")));
    }

    [Fact]
    public void UnElementoDiOutlookSiSalvaNellaCartellaEPoiSiConverte()
    {
        string cartella = Ambiente.NuovaCartella();
        Ambiente.Scelte(s => s with { CartellaDropZone = cartella });
        var msg = new MemoryStream();
        using (var email = new Email(new Sender("a@esempio.it", "A"), "Posta"))
        {
            email.Recipients.AddTo("b@esempio.it", "B");
            email.BodyText = "Ciao";
            email.Save(msg);
        }
        // These are the virtual-file formats: the descriptor carries the name and FileContents the
        // bytes, with no path on disk.
        var dati = new DataObject("FileGroupDescriptorW", Descrittore("Posta.msg"));
        dati.SetData("FileContents", new MemoryStream(msg.ToArray()));
        using var principale = new Finestra();
        using var zona = new DropZoneForm(principale);

        Rilascia(zona, dati);

        Aspetta(() => Scritte(zona).Contains(Stato("stato_salvati", 1, cartella)));
        // The saved .msg stays next to its PDF.
        Assert.Equal(
            new[] { DateTime.Now.ToString("yyyy-MM-dd") + " Posta.pdf", "Posta.msg" },
            Directory.GetFiles(cartella).Select(Path.GetFileName).OrderBy(n => n));
    }

    [Fact]
    public void UnElementoDiOutlookIlleggibileNonLasciaIlSuoFileNellaCartella()
    {
        string cartella = Ambiente.NuovaCartella();
        Ambiente.Scelte(s => s with { CartellaDropZone = cartella });
        using var principale = new Finestra();
        using var zona = new DropZoneForm(principale);

        // With no FileContents the item cannot be read, and no empty .msg may be left behind.
        Rilascia(zona, new DataObject("FileGroupDescriptorW", Descrittore("Ordine.msg")));

        Assert.Contains(Scritte(zona), t => t.StartsWith(Stato("impossibile_leggere_trascinati")));
        Assert.Empty(Directory.GetFiles(cartella));
    }

    [Fact]
    public void SenzaFileNeElementiLoStatoLoDice()
    {
        Ambiente.Scelte(s => s);
        using var principale = new Finestra();
        using var zona = new DropZoneForm(principale);

        // The drop holds text only, with no file and no descriptor.
        Rilascia(zona, new DataObject(DataFormats.Text, "solo testo"));

        Assert.Contains(Scritte(zona), t => t.StartsWith(Testi.Dai("stato", Testi.Dai("nessun_file_utilizzabile"))));
    }
}
