/*
 * Main settings window and tray presence. It builds the settings page from saved settings, owns
 * the tray icon and the context menu shared with the Drop Zone, and opens or closes the Drop Zone.
 * Every change from a control goes through Cambia, which rereads the saved settings, applies the
 * change, writes it and refreshes the name preview. Menu choices go through CambiaDalMenu, which
 * also applies language and palette and rebuilds the menu, this window and an open Drop Zone. A
 * close by the user only hides the window; Esci removes the tray icon and ends the application.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// La finestra principale: le impostazioni di conversione, di ridenominazione e della Drop Zone.
/// Ogni cambiamento si salva subito, come nel gestore dei modelli.
/// </summary>
public class Finestra : Form
{
    // le estensioni che Convertitore accetta, per tipo
    private const string EstensioniEmail = ".msg, .eml";
    private const string EstensioniTesto = ".txt, .doc, .dot, .rtf, .odt, .docx, .docm, .dotx, .xls, .xlsx, .xlsm, .xlsb, .xltx, .ods, .csv, .ppt, .pptx, .pptm, .potx, .ppsx, .odp";
    private const string EstensioniImmagini = ".jpg, .jpeg, .jfif, .png, .bmp, .gif, .tif, .tiff";

    /// <summary>
    /// The settings last read or written; Costruisci and Cambia refresh it, and the preview and
    /// OnShown read it.
    /// </summary>
    private Configurazione _scelte;
    private TavolozzaFinestra _colori = TavolozzaFinestra.Per(true);
    /// <summary>
    /// Font height, set in Costruisci and used as the unit for margins and widths.
    /// </summary>
    private int _u;
    private Label? _anteprima;
    private Label? _cartella;
    /// <summary>
    /// Created on demand by MostraDropZone and created again once disposed.
    /// </summary>
    private DropZoneForm? _dropZone;

    // l'icona nell'area di notifica e il suo menu, che fa da menu contestuale a ogni finestra
    private readonly NotifyIcon _icona;
    public ContextMenuStrip MenuContestuale { get; }
    /// <summary>
    /// The small icon height sets the size of the menu images, and a quarter of it sets their
    /// spacing.
    /// </summary>
    private readonly int _lato = SystemInformation.SmallIconSize.Height;
    private readonly ToolStripMenuItem _voceApri, _voceTema, _voceLingua, _voceEsci;
    private readonly VoceSpunta _vocePdf, _voceRinomina, _voceModello;

    public Finestra()
    {
        _scelte = Impostazioni.Leggi();
        MenuContestuale = new ContextMenuStrip { Renderer = new RenderizzatoreMenu(_lato / 4, _lato / 4) };
        _voceApri = Voce(Mostra);
        // Each toggle item flips its flag on the settings passed in, so it inverts the saved value
        // rather than the one shown.
        _vocePdf = Spunta("abilita_conversione_pdf", "disabilita_conversione_pdf", Icone.Documento(_lato, Tavolozza.Icona), s => s with { ConversionePdf = !s.ConversionePdf });
        _voceRinomina = Spunta("abilita_ridenominazione", "disabilita_ridenominazione", Icone.Matita(_lato, Tavolozza.Icona), s => s with { Rinomina = !s.Rinomina });
        _voceModello = Spunta("abilita_modello", "disabilita_modello", Icone.Stella(_lato, Tavolozza.Icona), s => s with { UsaModello = !s.UsaModello });
        _voceTema = Voce(() => CambiaDalMenu(s => s with { TemaChiaro = !s.TemaChiaro }));
        _voceLingua = Voce(() => { });
        // Each language item carries its code in Tag, which AggiornaMenu uses to draw the flag and
        // to check the current language.
        foreach (string codice in Testi.Codici)
            _voceLingua.DropDownItems.Add(new ToolStripMenuItem(Testi.Nomi[codice], null, (_, _) => CambiaDalMenu(s => s with { Lingua = codice })) { Tag = codice });
        _voceEsci = Voce(Esci);
        _voceLingua.DropDown.Renderer = MenuContestuale.Renderer;
        // separatori: dopo "apri", dopo i tre interruttori, prima di "esci"
        MenuContestuale.Items.Insert(1, new ToolStripSeparator());
        MenuContestuale.Items.Insert(5, new ToolStripSeparator());
        MenuContestuale.Items.Insert(8, new ToolStripSeparator());
        // The menu is refreshed from the saved settings each time it opens, because the Drop Zone
        // and other windows also write them.
        MenuContestuale.Opening += (_, _) => AggiornaMenu(Impostazioni.Leggi());
        AggiornaMenu(_scelte);

        _icona = new NotifyIcon { Icon = IconaApp.Orologio(), Text = Application.ProductName, ContextMenuStrip = MenuContestuale, Visible = true };
        _icona.DoubleClick += (_, _) => Mostra();
        ContextMenuStrip = MenuContestuale;

        Icon = IconaApp.Finestra();
        StartPosition = FormStartPosition.CenterScreen;
        FormBorderStyle = FormBorderStyle.FixedSingle;
        MaximizeBox = false;
        AutoScaleMode = AutoScaleMode.None;
        Costruisci();
    }

    protected override void OnHandleCreated(EventArgs e)
    {
        base.OnHandleCreated(e);
        TavolozzaFinestra.BarraTitolo(Handle, !_colori.Chiaro);
    }

    /// <summary>
    /// Tutta l'interfaccia, da capo, sulle impostazioni salvate: serve anche quando lingua, tema
    /// o un'opzione cambiano da fuori.
    /// </summary>
    public void Costruisci()
    {
        _scelte = Impostazioni.Leggi();
        _colori = TavolozzaFinestra.Per(_scelte.TemaChiaro);
        // Layout stays suspended while every old control is disposed and the page is rebuilt, so
        // nothing is laid out half-built.
        SuspendLayout();
        while (Controls.Count > 0) Controls[0].Dispose();

        Font = new Font(Testi.Carattere, 9f);
        RightToLeft = Testi.DaDestraASinistra ? RightToLeft.Yes : RightToLeft.No;
        _u = Font.Height;
        Text = Application.ProductName;
        BackColor = _colori.Sfondo;
        ForeColor = _colori.Testo;

        var pagina = new FlowLayoutPanel
        {
            FlowDirection = FlowDirection.TopDown,
            WrapContents = false,
            AutoSize = true,
            Padding = new Padding(_u),
        };

        pagina.Controls.Add(Titolo("conversione"));
        pagina.Controls.Add(Interruttore("abilita_conversione_pdf", _scelte.ConversionePdf, acceso => Cambia(s => s with { ConversionePdf = acceso })));
        pagina.Controls.Add(Casella("inserisci_allegati_mail", _scelte.AccodaAllegati, spuntata => Cambia(s => s with { AccodaAllegati = spuntata })));
        pagina.Controls.Add(Testo(Testi.Dai("formati_supportati"), _colori.Testo));
        pagina.Controls.Add(Testo(Testi.Dai("formato_email") + ": " + EstensioniEmail, _colori.TestoTenue));
        pagina.Controls.Add(Testo(Testi.Dai("formato_testo") + ": " + EstensioniTesto, _colori.TestoTenue));
        pagina.Controls.Add(Testo(Testi.Dai("formato_immagini") + ": " + EstensioniImmagini, _colori.TestoTenue));

        pagina.Controls.Add(Titolo("ridenominazione"));
        pagina.Controls.Add(Interruttore("abilita_ridenominazione", _scelte.Rinomina, acceso => Cambia(s => s with { Rinomina = acceso })));
        pagina.Controls.Add(Testo(Testi.Dai("regole_di_ridenominazione"), _colori.Testo));
        var regole = new TableLayoutPanel { AutoSize = true, ColumnCount = 2, Margin = new Padding(0) };
        // The first radio button is checked only when neither date flag is set; each button writes
        // both flags, so at most one is true after any choice.
        regole.Controls.Add(Scelta("rinomina_con_data_odierna", !_scelte.UsaDataEmail && !_scelte.UsaDataPersonalizzata, s => s with { UsaDataEmail = false, UsaDataPersonalizzata = false }), 0, 0);
        regole.Controls.Add(Scelta("usa_data_da_email", _scelte.UsaDataEmail, s => s with { UsaDataEmail = true, UsaDataPersonalizzata = false }), 0, 1);
        regole.Controls.Add(Scelta("usa_data_personalizzata", _scelte.UsaDataPersonalizzata, s => s with { UsaDataEmail = false, UsaDataPersonalizzata = true }), 0, 2);
        var data = new DateTimePicker
        {
            Format = DateTimePickerFormat.Short,
            Value = _scelte.DataPersonalizzata,
            Width = _u * 8,
            AccessibleName = Testi.Dai("data_personalizzata"),
        };
        // Only the date part is stored, so the time the picker carries is dropped.
        data.ValueChanged += (_, _) => Cambia(s => s with { DataPersonalizzata = data.Value.Date });
        regole.Controls.Add(data, 1, 2);
        pagina.Controls.Add(regole);
        var gestisci = Bottone("gestisci_modelli");
        gestisci.Click += (_, _) => GestisciModelli();
        pagina.Controls.Add(Riga(Casella("usa_modello_personalizzato", _scelte.UsaModello, spuntata => Cambia(s => s with { UsaModello = spuntata })), gestisci));
        // Filled by AggiornaAnteprima, which runs at the end of Costruisci and after every Cambia.
        _anteprima = Testo("", TavolozzaFinestra.Accento);
        pagina.Controls.Add(_anteprima);

        pagina.Controls.Add(Titolo("modalita_avanzata"));
        // The switch saves the flag and opens or closes the Drop Zone at once.
        pagina.Controls.Add(Interruttore("abilita_drop_zone", _scelte.DropZone, acceso =>
        {
            Cambia(s => s with { DropZone = acceso });
            MostraDropZone(acceso);
        }));
        pagina.Controls.Add(Testo(Testi.Dai("spiegazione_drop_zone"), _colori.TestoTenue));
        _cartella = Testo(_scelte.CartellaDropZone, _colori.Testo);
        var sfoglia = Bottone("sfoglia");
        sfoglia.Click += (_, _) => ScegliCartella();
        pagina.Controls.Add(Riga(Testo(Testi.Dai("cartella_di_salvataggio"), _colori.Testo), _cartella, sfoglia));

        Controls.Add(pagina);
        // The client area takes the page's preferred size, so the window fits its content in any
        // language and font.
        ClientSize = pagina.PreferredSize;
        ResumeLayout();
        AggiornaAnteprima();
        if (IsHandleCreated) TavolozzaFinestra.BarraTitolo(Handle, !_colori.Chiaro);
    }

    protected override void OnShown(EventArgs e)
    {
        base.OnShown(e);
        // dopo che la finestra principale è comparsa, così la Drop Zone le resta davanti
        if (_scelte.DropZone && _scelte.DropZoneAllAvvio) BeginInvoke(new Action(() => MostraDropZone(true)));
    }

    private void MostraDropZone(bool aperta)
    {
        if (!aperta)
        {
            // Closing a modeless form disposes it, which is why the next opening creates a new
            // one.
            _dropZone?.Close();
            return;
        }
        if (_dropZone == null || _dropZone.IsDisposed) _dropZone = new DropZoneForm(this);
        _dropZone.Show();
    }

    // chiudendo la finestra il programma resta nell'area di notifica; "Esci" lo termina
    protected override void OnFormClosing(FormClosingEventArgs e)
    {
        base.OnFormClosing(e);
        // Closes for any other reason, such as Windows shutting down or Application.Exit called
        // from Esci, are let through.
        if (e.CloseReason != CloseReason.UserClosing) return;
        e.Cancel = true;
        Hide();
    }

    private void Esci()
    {
        // The tray icon is hidden before exiting so it does not linger in the notification area.
        _icona.Visible = false;
        PdfGenerator.Chiudi();
        Application.Exit();
    }

    private ToolStripMenuItem Voce(Action azione)
    {
        var voce = new ToolStripMenuItem { ImageScaling = ToolStripItemImageScaling.None };
        voce.Click += (_, _) => azione();
        MenuContestuale.Items.Add(voce);
        return voce;
    }

    private VoceSpunta Spunta(string seSpenta, string seAttiva, Bitmap icona, Func<Configurazione, Configurazione> cambia)
    {
        // Tag keeps both text keys so AggiornaMenu can translate the item again after a language
        // change.
        var voce = new VoceSpunta(Testi.Dai(seSpenta), Testi.Dai(seAttiva), icona, _lato, _lato / 4) { Tag = new[] { seSpenta, seAttiva } };
        voce.Click += (_, _) => CambiaDalMenu(cambia);
        MenuContestuale.Items.Add(voce);
        return voce;
    }

    // l'immagine di una voce: la colonna della spunta, poi il pittogramma, come nelle VoceSpunta
    private Bitmap Immagine(Bitmap pittogramma, bool spuntata = false)
    {
        // The pictogram and the check mark are both disposed when the method returns; only the
        // composed bitmap is kept on the item.
        using (pittogramma)
        using (var spunta = spuntata ? Icone.Spunta(_lato, Tavolozza.VerdeAttivo) : null)
            return Icone.Comporre(spunta, pittogramma, _lato, _lato / 4);
    }

    // il menu mostra lo stato salvato, nella lingua e nei colori correnti
    private void AggiornaMenu(Configurazione scelte)
    {
        MenuContestuale.Font = new Font(Testi.Carattere, 9f);
        MenuContestuale.RightToLeft = Testi.DaDestraASinistra ? RightToLeft.Yes : RightToLeft.No;
        MenuContestuale.BackColor = _voceLingua.DropDown.BackColor = Tavolozza.Fondo;
        MenuContestuale.ForeColor = _voceLingua.DropDown.ForeColor = Tavolozza.Testo;
        _voceApri.Text = Testi.Dai("apri_impostazioni");
        _voceApri.Image = Immagine(Icone.Ingranaggio(_lato, Tavolozza.Icona));
        foreach (var voce in new[] { _vocePdf, _voceRinomina, _voceModello })
        {
            var chiavi = (string[])voce.Tag;
            voce.CambiaTesti(Testi.Dai(chiavi[0]), Testi.Dai(chiavi[1]));
        }
        _vocePdf.CambiaIcona(Icone.Documento(_lato, Tavolozza.Icona));
        _voceRinomina.CambiaIcona(Icone.Matita(_lato, Tavolozza.Icona));
        _voceModello.CambiaIcona(Icone.Stella(_lato, Tavolozza.Icona));
        _vocePdf.MostraStato(scelte.ConversionePdf);
        _voceRinomina.MostraStato(scelte.Rinomina);
        _voceModello.MostraStato(scelte.UsaModello);
        _voceTema.Text = Testi.Dai(scelte.TemaChiaro ? "passa_tema_scuro" : "passa_tema_chiaro");
        _voceTema.Image = Immagine(Icone.Tema(_lato, Tavolozza.Icona));
        _voceLingua.Text = Testi.Dai("lingua");
        _voceLingua.Image = Immagine(Bandiere.Dai(Testi.Corrente, _lato));
        _voceLingua.DropDown.Font = MenuContestuale.Font;
        // Each language item gets its flag, with the check column filled only for the current
        // language.
        foreach (ToolStripItem voce in _voceLingua.DropDownItems)
            voce.Image = Immagine(Bandiere.Dai((string)voce.Tag, _lato), (string)voce.Tag == Testi.Corrente);
        _voceEsci.Text = Testi.Dai("esci");
        _voceEsci.Image = Immagine(Icone.Uscita(_lato, Tavolozza.Icona));
    }

    // una scelta dal menu si scrive come le altre, poi menu e finestre aperte la seguono
    private void CambiaDalMenu(Func<Configurazione, Configurazione> cambia)
    {
        // Settings are written first; language and palette are applied next, so the menu and both
        // windows rebuild with them.
        Cambia(cambia);
        Testi.Imposta(_scelte.Lingua);
        Tavolozza.Carica(_scelte.TemaChiaro);
        AggiornaMenu(_scelte);
        Costruisci();
        // The Drop Zone is rebuilt only while it is still open.
        if (_dropZone is { IsDisposed: false }) _dropZone.Costruisci();
    }

    // riporta davanti la finestra, anche se nascosta o ridotta a icona
    public void Mostra()
    {
        Show();
        // Show alone leaves a minimized window minimized, so the state is restored before
        // activating it.
        if (WindowState == FormWindowState.Minimized) WindowState = FormWindowState.Normal;
        Activate();
    }

    // ogni cambiamento si scrive subito, sulle impostazioni rilette (la Drop Zone ne scrive altre), e
    // l'anteprima lo segue
    private void Cambia(Func<Configurazione, Configurazione> cambia)
    {
        _scelte = cambia(Impostazioni.Leggi());
        Impostazioni.Scrivi(_scelte);
        AggiornaAnteprima();
    }

    private void AggiornaAnteprima()
    {
        // Picks the preview label. With renaming off nothing else matters; a template comes before
        // the date rules and reports whether RegoleNome.Modello finds one; then come email date,
        // custom date and today's date, in that order.
        string cosa = !_scelte.Rinomina ? "senza_ridenominazione"
            : _scelte.UsaModello ? (RegoleNome.Modello(_scelte) != null ? "modello_in_uso" : "nessun_modello_in_uso")
            : _scelte.UsaDataEmail ? "data_da_email"
            : _scelte.UsaDataPersonalizzata ? "data_personalizzata"
            : "data_odierna";
        // The sample name is built with the same RegoleNome.Nome and RegoleNome.Data used for real
        // files, with the current time as the date.
        _anteprima!.Text = Testi.Dai("esempio_nome_con", Testi.Dai(cosa)) + " "
            + RegoleNome.Nome(_scelte, Testi.Dai("nome_esempio"), ".pdf", RegoleNome.Data(_scelte, DateTime.Now));
    }

    private void GestisciModelli()
    {
        using var gestore = new TemplateManagerForm(_scelte);
        gestore.ShowDialog(this);
        // i testi digitati nelle righe cambiano le regole senza salvarle: si salvano qui
        Cambia(_ => gestore.ScelteFinali);
    }

    private void ScegliCartella()
    {
        using var scelta = new FolderBrowserDialog
        {
            Description = Testi.Dai("dove_salvare_drop_zone"),
            SelectedPath = _scelte.CartellaDropZone,
        };
        // Cancelling the dialog leaves the folder setting unchanged.
        if (scelta.ShowDialog(this) != DialogResult.OK) return;
        Cambia(s => s with { CartellaDropZone = scelta.SelectedPath });
        // The label shows the path as saved, read back from _scelte.
        _cartella!.Text = _scelte.CartellaDropZone;
    }

    /// <summary>
    /// Section titles are bold and 20 percent larger than the current font, with a full unit of
    /// space above them.
    /// </summary>
    private Label Titolo(string chiave) => new Label
    {
        Text = Testi.Dai(chiave),
        AutoSize = true,
        Font = new Font(Font.FontFamily, Font.SizeInPoints * 1.2f, FontStyle.Bold),
        ForeColor = _colori.Testo,
        Margin = new Padding(0, _u, 0, _u / 3),
    };

    private Label Testo(string testo, Color colore) => new Label
    {
        Text = testo,
        AutoSize = true,
        ForeColor = colore,
        Margin = new Padding(0, _u / 6, 0, _u / 6),
    };

    // una riga di controlli affiancati, centrati in verticale sul più alto
    private FlowLayoutPanel Riga(params Control[] controlli)
    {
        var riga = new FlowLayoutPanel { AutoSize = true, WrapContents = false, Margin = new Padding(0) };
        int altezza = 0;
        // The tallest control sets the row height, and each control gets half the difference as
        // its top margin: with heights 23 and 15, the shorter one moves down by 4.
        foreach (var controllo in controlli) altezza = Math.Max(altezza, controllo.PreferredSize.Height);
        foreach (var controllo in controlli)
        {
            int sopra = (altezza - controllo.PreferredSize.Height) / 2;
            // Half a unit of right margin keeps a gap between neighbouring controls.
            controllo.Margin = new Padding(0, sopra, _u / 2, 0);
            riga.Controls.Add(controllo);
        }
        return riga;
    }

    private FlowLayoutPanel Interruttore(string chiave, bool acceso, Action<bool> cambia)
    {
        var interruttore = new ToggleSwitch { Checked = acceso, AccessibleName = Testi.Dai(chiave) };
        // The setting follows every change of the switch, including changes made from code.
        interruttore.CheckedChanged += (_, _) => cambia(interruttore.Checked);
        return Riga(interruttore, Testo(Testi.Dai(chiave), _colori.Testo));
    }

    private CheckBox Casella(string chiave, bool spuntata, Action<bool> cambia)
    {
        var casella = new CheckBox { Text = Testi.Dai(chiave), Checked = spuntata, AutoSize = true, ForeColor = _colori.Testo };
        casella.CheckedChanged += (_, _) => cambia(casella.Checked);
        return casella;
    }

    // le tre regole della data stanno nello stesso contenitore: una sola è scelta
    private RadioButton Scelta(string chiave, bool scelta, Func<Configurazione, Configurazione> cambia)
    {
        var bottone = new RadioButton { Text = Testi.Dai(chiave), Checked = scelta, AutoSize = true, ForeColor = _colori.Testo };
        // CheckedChanged fires on the button being cleared as well as on the one being chosen;
        // only the chosen one writes, so each choice is saved once.
        bottone.CheckedChanged += (_, _) => { if (bottone.Checked) Cambia(cambia); };
        return bottone;
    }

    private Button Bottone(string chiave) => new Button
    {
        Text = Testi.Dai(chiave),
        AutoSize = true,
        FlatStyle = FlatStyle.Flat,
        BackColor = _colori.SfondoCasella,
        ForeColor = _colori.Testo,
    };
}
