// La finestra principale e il gestore dei modelli, attraverso i loro controlli.
public class FinestraTest
{
    [Fact]
    public void LeScelteDellaFinestraSiScrivonoSubitoEAnteprimaLeSegue()
    {
        // a custom date set beforehand lets the preview show it as soon as that option is picked
        Ambiente.Scelte(s => s with { DataPersonalizzata = new DateTime(2024, 5, 6) });
        using var finestra = new Finestra();
        var controlli = Ambiente.Controlli(finestra).ToList();

        // the toggle has no visible text, so it is looked up by its accessible name in the current
        // language
        controlli.OfType<ToggleSwitch>().Single(t => t.AccessibleName == Testi.Dai("abilita_conversione_pdf")).Checked = false;
        controlli.OfType<RadioButton>().Single(r => r.Text == Testi.Dai("usa_data_personalizzata")).PerformClick();

        // there is no save step: the settings file is read straight after the clicks
        var salvate = Impostazioni.Deserializza(File.ReadAllText(Impostazioni.File));
        Assert.False(salvate.ConversionePdf);
        Assert.True(salvate.UsaDataPersonalizzata);
        // the preview label is the text for the custom date, then that date, the sample name and
        // its extension
        Assert.Contains(controlli.OfType<Label>(), l =>
            l.Text == Testi.Dai("esempio_nome_con", Testi.Dai("data_personalizzata")) + " 2024-05-06 " + Testi.Dai("nome_esempio") + ".pdf");
    }

    [Fact]
    public void IlModelloAggiuntoEMessoInUsoRinominaIlPdf()
    {
        Ambiente.Scelte(s => s with { UsaModello = true });
        // a new rule is added from the toolbar, then given a prefix and marked for use
        using (var gestore = new TemplateManagerForm(Impostazioni.Leggi()))
        {
            gestore.Controls.OfType<ToolStrip>().Single().Items.Cast<ToolStripItem>()
                .Single(b => b.Text == Testi.Dai("aggiungi_regola")).PerformClick();
            var controlli = Ambiente.Controlli(gestore).ToList();
            controlli.OfType<TextBox>().Single(t => t.AccessibleName == "Prefisso").Text = "NUOVO-";
            controlli.OfType<CheckBox>().Single(c => c.AccessibleName == "Usa questo modello").Checked = true;
        }
        // after the manager is closed, the saved settings hold exactly one rule and it is the
        // active one
        var salvate = Impostazioni.Leggi();
        Assert.Equal(Assert.Single(salvate.ModelliRidenominazione).Id, salvate.ModelloAttivoId);

        string pdf = Path.Combine(Ambiente.NuovaCartella(), "Fattura.pdf");
        // only a PDF header line; the test checks only the name the file ends up with
        File.WriteAllText(pdf, "%PDF-1.4");
        Assert.Empty(Ambiente.Elabora(pdf));
        Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(pdf)!, "NUOVO-Fattura.pdf")));
    }

    // Risponde ai dialoghi che l'azione apre: in quello dei file scrive il percorso e conferma,
    // di un messaggio annota il titolo e lo chiude.
    static List<string> ConDialoghi(string file, Action azione)
    {
        var titoli = new List<string>();
        // a Windows Forms timer ticks on the UI thread, so its handler still runs while azione is
        // blocked inside a modal dialog's own message loop
        using var orologio = new System.Windows.Forms.Timer { Interval = 200 };
        orologio.Tick += (_, _) =>
        {
            // the open modal forms are copied first, since closing a dialog changes
            // Application.OpenForms during the loop
            foreach (var dialogo in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
            {
                var controlli = Ambiente.Controlli(dialogo).ToList();
                // a modal form with an editable combo box is taken to be the file dialog; any
                // other modal form is recorded by its title and closed
                var nome = controlli.OfType<ComboBox>().FirstOrDefault(c => c.DropDownStyle == ComboBoxStyle.DropDown);
                if (nome == null) { titoli.Add(dialogo.Text); dialogo.Close(); continue; }
                nome.Text = file;
                // AcceptButton confirms the file typed into the combo box
                dialogo.AcceptButton.PerformClick();
            }
        };
        orologio.Start();
        azione();
        return titoli;
    }

    [Fact]
    public void UnFileDiModelliCheNonSiLeggeDaUnMessaggioENonChiudeLaFinestra()
    {
        Ambiente.Scelte(s => s);
        string file = Path.Combine(Ambiente.NuovaCartella(), "modelli.json");
        // valid JSON but with a null entry, so the import has to fail
        File.WriteAllText(file, "[null]");
        using var gestore = new TemplateManagerForm(Impostazioni.Leggi());
        var importa = gestore.Controls.OfType<ToolStrip>().Single().Items.Cast<ToolStripItem>().Single(b => b.Text == Testi.Dai("importa"));

        // only the failure message is recorded, since the file dialog is answered rather than
        // recorded; the stored rule list stays empty
        Assert.Equal(new[] { Testi.Dai("importazione_non_riuscita") }, ConDialoghi(file, importa.PerformClick));
        Assert.Empty(Impostazioni.Leggi().ModelliRidenominazione);
    }

    /// <summary>
    /// looks an item up by its text in the current language, so it finds the item only while it
    /// shows that text
    /// </summary>
    static ToolStripItem Voce(Finestra finestra, string chiave) =>
        finestra.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(v => v.Text == Testi.Dai(chiave));

    [Fact]
    public void LaVoceDelMenuSpegneERiaccendeLaRidenominazione()
    {
        Ambiente.Scelte(s => s);
        using var finestra = new Finestra();

        Voce(finestra, "disabilita_ridenominazione").PerformClick();
        Assert.False(Impostazioni.Leggi().Rinomina);
        // after the click the second checkable item shows the enable text, and the window's toggle
        // follows the saved setting
        Assert.Equal(Testi.Dai("abilita_ridenominazione"), finestra.ContextMenuStrip.Items.OfType<VoceSpunta>().ElementAt(1).Text);
        Assert.False(Ambiente.Controlli(finestra).OfType<ToggleSwitch>().Single(t => t.AccessibleName == Testi.Dai("abilita_ridenominazione")).Checked);

        Voce(finestra, "abilita_ridenominazione").PerformClick();
        Assert.True(Impostazioni.Leggi().Rinomina);
    }

    [Fact]
    public void LaLinguaSceltaDalMenuCambiaMenuEFinestra()
    {
        Ambiente.Scelte(s => s);
        using var finestra = new Finestra();

        ((ToolStripMenuItem)Voce(finestra, "lingua")).DropDownItems.Cast<ToolStripItem>().Single(v => v.Text == "Italiano").PerformClick();

        Assert.Equal("it", Impostazioni.Leggi().Lingua);
        Assert.Contains(finestra.ContextMenuStrip.Items.Cast<ToolStripItem>(), v => v.Text == "Apri impostazioni");
        Assert.Contains(Ambiente.Controlli(finestra), c => c.Text == "Ridenominazione");
        // the chosen language stays set in Testi after the test, so it is put back to English for
        // the tests that look texts up afterwards
        Testi.Imposta("en");
    }

    [Fact]
    public void IlTemaSceltoDalMenuColoraLaFinestra()
    {
        Ambiente.Scelte(s => s);
        using var finestra = new Finestra();

        Voce(finestra, "passa_tema_scuro").PerformClick();

        Assert.False(Impostazioni.Leggi().TemaChiaro);
        // the dark palette is TavolozzaFinestra.Per(false)
        Assert.Equal(TavolozzaFinestra.Per(false).Sfondo, finestra.BackColor);
    }
}
