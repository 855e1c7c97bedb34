// Le regole su cui poggiano i lavori: il nome finale, le impostazioni salvate e i modelli.
public class RegoleTest
{
    /// <summary>
    /// a fixed moment at midnight, so the expected names do not depend on when the tests run
    /// </summary>
    static readonly DateTime Quando = new DateTime(2026, 11, 10);

    [Fact]
    public void IlNomeSegueLeOpzioniDiRidenominazione()
    {
        var attivo = new RenamingRule { Prefix = "A-", Suffix = "-z" };
        var preferito = new RenamingRule { Prefix = "P-", Preferito = true };
        // the preferred rule is listed first and the one to be made active second, so the two
        // cases can be told apart
        var scelte = Impostazioni.Predefinita("") with { ModelliRidenominazione = [preferito, attivo] };

        // default settings rename with the date and convert, so the .docx extension becomes .pdf
        Assert.Equal("2026-11-10 Fattura.pdf", RegoleNome.Nome(scelte, "Fattura", ".docx", Quando));
        Assert.Equal("Fattura.docx", RegoleNome.Nome(scelte with { Rinomina = false, ConversionePdf = false }, "Fattura", ".docx", Quando));
        // il modello in uso, altrimenti il preferito; senza UsaModello nessuno dei due
        Assert.Equal("A-Fattura-z.pdf", RegoleNome.Nome(scelte with { UsaModello = true, ModelloAttivoId = attivo.Id }, "Fattura", ".msg", Quando));
        // with no active id, Modello falls back to the preferred rule, which has no suffix
        Assert.Equal("P-Fattura.pdf", RegoleNome.Nome(scelte with { UsaModello = true }, "Fattura", ".msg", Quando));
        // an active id alone does nothing unless UsaModello is on
        Assert.Equal("2026-11-10 Fattura.pdf", RegoleNome.Nome(scelte with { ModelloAttivoId = attivo.Id }, "Fattura", ".msg", Quando));
        // il prefisso personalizzato solo se non è vuoto
        Assert.Equal("X_Fattura.pdf", RegoleNome.Nome(scelte with { UsaPrefissoPersonalizzato = true, PrefissoRinomina = "X_" }, "Fattura", ".eml", Quando));
        // a prefix made only of whitespace counts as empty, so the date is used
        Assert.Equal("2026-11-10 Fattura.pdf", RegoleNome.Nome(scelte with { UsaPrefissoPersonalizzato = true, PrefissoRinomina = " " }, "Fattura", ".eml", Quando));
    }

    [Fact]
    public void LaDataDellEmailValeSoloPerLeEmailQuandoSiRinomina()
    {
        var scelte = Impostazioni.Predefinita("") with { UsaDataEmail = true };

        // the extension is lowered with ToLowerInvariant, so ".EML" counts as an email
        Assert.True(RegoleNome.DataDallEmail(scelte, ".EML"));
        Assert.False(RegoleNome.DataDallEmail(scelte, ".pdf"));
        // with renaming off the email date is never used, even for .msg
        Assert.False(RegoleNome.DataDallEmail(scelte with { Rinomina = false }, ".msg"));
        // a chosen custom date wins over the time the caller passes
        Assert.Equal(Quando, RegoleNome.Data(scelte with { UsaDataPersonalizzata = true, DataPersonalizzata = Quando }, DateTime.Now));
    }

    [Fact]
    public void LeImpostazioniScritteSiRileggonoUguali()
    {
        var modello = new RenamingRule { Prefix = "A-", Preferito = true };
        // the language is set to "fr" here and restored at the end, because the tests that follow
        // look texts up in English
        var scritte = Ambiente.Scelte(s => s with
        {
            ConversionePdf = false, UsaDataPersonalizzata = true, DataPersonalizzata = Quando, TemaChiaro = false,
            AccodaAllegati = true, DropZone = true, DropZoneInPrimoPiano = true, UsaModello = true,
            ModelloAttivoId = modello.Id, ModelliRidenominazione = [modello], Lingua = "fr",
        });

        var lette = Impostazioni.Leggi();

        // serialised forms are compared because record equality would compare the rule lists by
        // reference
        Assert.Equal(Impostazioni.Serializza(scritte), Impostazioni.Serializza(lette));
        Assert.Equal(Modelli.Serializza(scritte.ModelliRidenominazione), Modelli.Serializza(lette.ModelliRidenominazione));
        Testi.Imposta("en");
    }

    [Fact]
    public void IlVecchioFileDiTestoSiMigraUnaVolta()
    {
        Ambiente.Scelte(s => s);
        // with both new files gone only the old text file is left, so Leggi has to migrate it
        File.Delete(Impostazioni.File);
        File.Delete(Modelli.File);
        string cartella = Ambiente.NuovaCartella();
        File.WriteAllLines(Impostazioni.FileVecchio, new[]
        {
            "NO_PDF", "", "USE_MAIL_DATE", "2020-01-01", "RENAME_ON", "ATTACH_ON", "", "", "", cartella,
            "THEME_DARK", "", "", "id-1", "[{\"Id\":\"id-1\",\"Prefix\":\"V-\"}]",
        });

        var lette = Impostazioni.Leggi();

        Assert.False(lette.ConversionePdf);
        Assert.True(lette.UsaDataEmail && lette.Rinomina && lette.AccodaAllegati && lette.UsaModello);
        Assert.False(lette.TemaChiaro);
        Assert.Equal(cartella, lette.CartellaDropZone);
        Assert.Equal("id-1", lette.ModelloAttivoId);
        Assert.Equal("V-", Assert.Single(lette.ModelliRidenominazione).Prefix);
        // da qui in poi vale il file nuovo
        Assert.True(File.Exists(Impostazioni.File) && File.Exists(Modelli.File));
    }

    [Fact]
    public void IModelliLettiHannoIdUniciEUnSoloPreferito()
    {
        // four entries: the same id twice, an empty id, and three marked as preferred
        var letti = Modelli.Deserializza(
            "[{\"Id\":\"a\",\"Preferito\":true},{\"Id\":\"a\",\"Preferito\":true},{\"Id\":\"\"},{\"Id\":\"b\",\"Preferito\":true}]");

        Assert.Equal("a", letti[0].Id);
        // the first "a" keeps its id, while the duplicate and the empty id get new ones that
        // differ from every other
        Assert.Equal(4, letti.Select(m => m.Id).Distinct().Count());
        // of the entries marked preferred only the last keeps the flag
        Assert.Equal(new[] { false, false, false, true }, letti.Select(m => m.Preferito));
        // text that is not JSON gives an empty list instead of an exception
        Assert.Empty(Modelli.Deserializza("non è json"));
    }
}
