using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ToolStripRenderer = System.Windows.Forms.ToolStripRenderer;
using ToolStripProfessionalRenderer = System.Windows.Forms.ToolStripProfessionalRenderer;

/// <summary>
/// La gestione dei modelli di ridenominazione: quale <strong>schema</strong> si usa e quale
/// è il preferito, con i pulsanti per aggiungerne, toglierne, importarli ed esportarli.
/// Ogni cambiamento si salva subito nelle impostazioni.
/// </summary>
public class TemplateManagerForm : Form
{
    private readonly Panel _area;
    private readonly TavolozzaFinestra _colori;
    /// <summary>
    /// Every size in this window is a multiple of _u, the font height in pixels. With a 15 px font
    /// the columns are 18, 18, 135, 75, 135 and 210, so the client area is 591 px wide and 300 px
    /// high.
    /// </summary>
    private readonly int _u;
    private TableLayoutPanel? _griglia;
    private Configurazione _scelte;
    private readonly System.Collections.Generic.List<RigaModello> _righe = new();

    /// <summary>
    /// La larghezza che la finestra ha quando la si apre: la misura che il contenuto ha deciso
    /// che deve avere (vedi sotto). Serve a impedire che la si trascini più larga o più stretta.
    /// </summary>
    private readonly int _larghezzaFissa;

    /// <summary>
    /// WM_SIZING: consegnato mentre l'utente sta trascinando un bordo, con il rettangolo della
    /// finestra già scelto da windows, che qui si può ancora correggere.
    /// </summary>
    private const int RidimensionamentoInCorso = 0x0214;

    public Configurazione ScelteFinali => _scelte;

    [StructLayout(LayoutKind.Sequential)]
    private struct Rettangolo { public int Sinistra, Alto, Destra, Basso; }

    public TemplateManagerForm(Configurazione scelte)
    {
        _scelte = scelte;
        _colori = TavolozzaFinestra.Per(scelte.TemaChiaro);

        // La scrittura dell'interfaccia prima di costruire la finestra: è lei a definire
        // l'altezza delle righe, e quindi quanto sono distanti i pulsanti degli schemi, che
        // è la distanza di sopra e non si decide altrove (0017).
        //
        // Il punto va inteso come points (1/72 pollice), non come pixel device-independent:
        // System.Drawing.Font mappa già il size a DIP internamente, e con DisplayDPI=PerMonitorV2
        // un TextRenderer.MeasureText torna il numero fisico di pixel. Passare $"...{One:0.#}px"
        // farebbe leggere al font PX come se fossero points e gonfierebbe tutto di ~33% a 100%
        // di scaling.
        Font = new Font(Testi.Carattere, Font.SizeInPoints);
        RightToLeft = Testi.DaDestraASinistra
            ? RightToLeft.Yes
            : RightToLeft.No;
        // This must come after the Font assignment, or _u would be measured from the default font.
        _u = Font.Height;

        Text = Testi.Dai("titolo_gestore_modelli");
        StartPosition = FormStartPosition.CenterScreen;
        MinimizeBox = false;

        BackColor = _colori.Sfondo;
        ForeColor = _colori.Testo;

        // Le dimensioni sono in pixel veri per lo stesso motivo per cui stanno le griglie: la forma
        // le correggeva non ridimensionando, e si vedeva (0034). La grandezza è la somma delle colonne
        // più la cornice, non un numero a parte: se una colonna cambia, la finestra la raggiunge
        // da sola, e non resta più stretta del suo contenuto come succedeva da noi prima.
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
        // AutoScaleMode is set to None first, so this pixel size is not rescaled afterwards.
        ClientSize = new Size(Colonne().Sum(), _u * 20);

        // La misura che il contenuto ha deciso deve bastare così com'è, invece di scoprirlo
        // dopo: questa finestra si apre alla misura giusta, e poi lasciava ridimensionarsi a
        // mano, cosa che strizzava le colonne e segava via l'ultima finestra della riga con
        // Importa ed esporta lì dentro. Sopra l'altezza non si dice nulla: lì restano le
        // preferenze e c'è spazio, e lì la gente vuole potersi sentire al sicuro a tirarla a
        // tutto schermo. Ma sotto la sua misura non si va.
        _larghezzaFissa = Width;
        // Width includes the frame. It is the value kept in _larghezzaFissa and used as the
        // minimum, and the minimum height is twelve font heights.
        MinimumSize = new Size(Width, _u * 12);
        MaximizeBox = false;

        // If the icon cannot be extracted, the window keeps the default one.
        try { Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath); } catch { }

        _area = new Panel { Dock = DockStyle.Fill, AutoScroll = true, Padding = new Padding(0, 0, 0, _u / 2), BackColor = _colori.Sfondo };
        // The fill panel is added before the toolbar. Windows Forms docks the last added control
        // first, so the toolbar takes the top and the panel fills what is left below it.
        Controls.Add(_area);

        Controls.Add(BarraStrumenti());

        CostruisciGriglia();
    }

    /// <summary>
    /// Tiene ferma la larghezza mentre l'utente trascina un bordo: il rettangolo proposto
    /// torna sempre alla larghezza fissata in apertura, l'altezza resta libera.
    /// </summary>
    protected override void WndProc(ref System.Windows.Forms.Message messaggio)
    {
        // Until the constructor has stored the width, _larghezzaFissa is zero and the proposed
        // rectangle is left as Windows chose it.
        if (messaggio.Msg == RidimensionamentoInCorso && _larghezzaFissa > 0)
        {
            // LParam punta a un RECT che possiamo correggere in place.
            IntPtr ptrRect = messaggio.LParam;
            var rect = Marshal.PtrToStructure<Rettangolo>(ptrRect);

            // WParam dice quale bordo si trascina: con il sinistro e i due angoli a sinistra
            // (WMSZ_LEFT, WMSZ_TOPLEFT, WMSZ_BOTTOMLEFT) resta fermo il bordo destro,
            // con tutti gli altri quello sinistro.
            var ridimensionamento = (int)messaggio.WParam;
            // 1, 4 and 7 are the WParam codes for the left edge, the top-left corner and the
            // bottom-left corner.
            bool latoSinistro = ridimensionamento == 1
                || ridimensionamento == 4
                || ridimensionamento == 7;

            if (latoSinistro)
                rect.Sinistra = rect.Destra - _larghezzaFissa;
            else
                rect.Destra = rect.Sinistra + _larghezzaFissa;

            // The RECT belongs to the message sender. It is overwritten in place and no old block
            // is freed, hence false.
            Marshal.StructureToPtr(rect, ptrRect, false);
        }

        // The base handler still runs, so default sizing carries on with the corrected rectangle.
        base.WndProc(ref messaggio);
    }

    protected override void OnHandleCreated(EventArgs e)
    {
        base.OnHandleCreated(e);
        // The caption attribute needs a real handle, so it is applied only once the handle exists.
        TavolozzaFinestra.BarraTitolo(Handle, !_colori.Chiaro);
    }

    private ToolStrip BarraStrumenti()
    {
        var bar = new ToolStrip
        {
            GripStyle = ToolStripGripStyle.Hidden,
            Dock = DockStyle.Top,
            AutoSize = true,
            // I pulsanti sono i più alti di qualsiasi finestra che li mostri, e incollati al
            // margine sopra diventavano un quadro che teneva insieme due cose diverse (0045).
            // Ed erano anche più bassi delle barre delle altre due finestre: un pixel sotto,
            // ma abbastanza perché si vedesse (0053).
            Padding = new Padding(_u / 3, _u / 4, _u / 3, _u / 4),
            BackColor = _colori.Sfondo,
            ForeColor = _colori.Testo,
            // Il renderer predefinito di .NET è quello di windows xp: rilievi grigi e
            // la selezione azzurrognola, che su un motivo scuro diventano più chiari dello
            // sfondo e dipingono un quadrato attorno a ogni pulsante appena si passa col mouse.
            Renderer = new ToolStripProfessionalRenderer { RoundedEdges = false },
        };

        // ToolStrip scala le immagini dei pulsanti da sola: un disegno della dimensione di
        // _u, e il pittore le presenta alla stessa misura del testo, senza componenti che
        // girano tra _u*10 di larghezza e _u*1.45 in altezza con Padding=none.
        bar.ImageScalingSize = new Size(_u, _u);

        // La stessa logica delle altre finestre: il colore cambia col contenuto, non è cablato
        // sul motivo (0035). Il rettangolo è più piccolo del normale, come il testo accanto.
        int icona = (int)Math.Round(_u * 0.9);
        // Each button gets its own bitmap drawn at nine tenths of _u. For _u of 15 that is 13.5,
        // which rounds to 14 px.
        bar.Items.Add(Bottone(Testi.Dai("aggiungi_regola"), Icone.Piu(icona, _colori.Testo), AggiungiRegola));
        bar.Items.Add(Bottone(Testi.Dai("rimuovi_regola"), Icone.Croce(icona, _colori.Testo), RimuoviRegola));
        bar.Items.Add(new ToolStripSeparator());
        // Importa ed esporta stavano nel riquadro di sopra, a parte dalle finestre: vivono
        // *dentro* questa, accanto a quello che elaborano, come appunto hanno sempre fatto
        // (0059 e 0064). Non in fondo alla finestra delle impostazioni, dove si accumulavano.
        bar.Items.Add(Bottone(Testi.Dai("importa"), Icone.Importa(icona, _colori.Testo), Importa));
        bar.Items.Add(Bottone(Testi.Dai("esporta"), Icone.Esporta(icona, _colori.Testo), Esporta));
        return bar;
    }

    private ToolStripButton Bottone(string testo, Bitmap icona, Action azione)
    {
        var bottone = new ToolStripButton(testo, icona)
        {
            ForeColor = _colori.Testo,
            Padding = new Padding(_u / 3, _u / 5, _u / 3, _u / 5),
            DisplayStyle = ToolStripItemDisplayStyle.ImageAndText,
            ImageScaling = ToolStripItemImageScaling.None,
            AutoToolTip = false,
        };
        bottone.Click += (_, _) => azione();
        return bottone;
    }

    /// <summary>
    /// Le colonne: preferito e uso a sinistra (spie, nessun testo), poi prefisso, esempio,
    /// suffisso, e infine l'anteprima in tempo reale (0030), che prende il resto della larghezza.
    /// </summary>
    private int[] Colonne() => new[]
    {
        (int)(_u * 1.2), (int)(_u * 1.2), _u * 9, _u * 5, _u * 9, _u * 14,
    };

    private void CostruisciGriglia()
    {
        // Both the panel and _righe are emptied, so row indexes restart at 1 and an earlier
        // empty-list label disappears too.
        var vecchi = _area.Controls.Cast<Control>().ToArray();
        _area.Controls.Clear();
        // Clear non distrugge i controlli tolti: la griglia di prima va chiusa con le sue righe.
        foreach (var vecchio in vecchi) vecchio.Dispose();
        _righe.Clear();

        _griglia = new TableLayoutPanel
        {
            // La stessa logica di prima: le colonne sono quelle dichiarate e il contenuto scorre
            // in verticale se è più lungo della finestra. AutoSize=true prima faceva crescere
            // la griglia oltre la ClientSize scelta e spostava i pulsanti in basso.
            AutoSize = false,
            CellBorderStyle = TableLayoutPanelCellBorderStyle.None,
            ColumnCount = 6,
            Margin = new Padding(0),
            BackColor = _colori.Sfondo,
            ForeColor = _colori.Testo,
        };

        // Ogni colonna è larga quanto il suo intestazione e un po' di margine, tranne l'anteprima
        // che si allunga a tutto il resto: in un campo che era un rettangolino di dieci caratteri,
        // un esempio di quaranta non entrava e si tagliava alle estremità.
        int[] colonne = Colonne();
        // The last column is Percent 100 and takes the remaining width. Its declared 14 × _u
        // counts only toward the window width.
        for (int i = 0; i < colonne.Length; i++)
            _griglia.ColumnStyles.Add(i == colonne.Length - 1
                ? new ColumnStyle(SizeType.Percent, 100)
                : new ColumnStyle(SizeType.Absolute, colonne[i]));

        int altezzaRiga = (int)Math.Round(_u * 2.1);
        _griglia.RowStyles.Add(new RowStyle(SizeType.Absolute, altezzaRiga)); // titoli
        AggiungiTitoli();

        foreach (var regola in _scelte.ModelliRidenominazione)
        {
            _griglia.RowStyles.Add(new RowStyle(SizeType.Absolute, altezzaRiga));
            // Row 0 holds the titles, so the first model goes in row 1.
            AggiungiRiga(regola, _righe.Count + 1);
        }

        _griglia.RowCount = _righe.Count + 1;

        // La griglia occupa l'intera area utile e scorre in verticale quando s'allungava oltre.
        _griglia.Location = Point.Empty;
        // The width is read from the panel at build time. The right anchor keeps the grid
        // following the window afterwards.
        _griglia.Width = _area.ClientSize.Width;
        // Every row has the same fixed height. Three models with _u of 15 give rows of 32 (31.5
        // rounded) and a grid of 4 × 32 = 128 px.
        _griglia.Height = altezzaRiga * (_righe.Count + 1);
        // Si allarga col resto finestra — se la sfumatura venisse solo alla loro altezza
        // anziché alla larghezza si estendrebbe soltanto sui bottoni, che è ciò che i separatori
        // avevano già fatto.
        _griglia.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

        _griglia.Paint += DisegnaSeparatori;
        _area.Controls.Add(_griglia);
        // The panel scrolls vertically once the grid is taller than it. A width of 0 means no
        // horizontal scrolling.
        _area.AutoScrollMinSize = new Size(0, _griglia.Height);

        MostraSeVuoto();
    }

    /// <summary>
    /// Riga orizzontale sottile tra modelli. Da/a si stendono appena dentro la cornice
    /// così non tocca il bordo; l'estremità destra rispetta la larghezza dell'intestazione.
    /// </summary>
    private void DisegnaSeparatori(object? mittente, PaintEventArgs e)
    {
        int[] altezze = _griglia!.GetRowHeights();
        int da = _u;
        int fina = _griglia.ClientSize.Width - _u;
        // With the grid narrower than two font heights there is no span left to draw, so nothing
        // is drawn.
        if (fina <= da) return;

        int y = 0;
        using var pen = new Pen(_colori.Linea);
        // The loop stops before the last row. Lines fall under the titles and between models,
        // never under the final model.
        for (int i = 0; i < altezze.Length - 1; i++)
        {
            y += altezze[i];
            e.Graphics.DrawLine(pen, da, y, fina, y);
        }
    }

    private void AggiungiTitoli()
    {
        string[] testi =
        {
            "", "", Testi.Dai("prefisso"), Testi.Dai("esempio"), Testi.Dai("suffisso"), Testi.Dai("anteprima_tempo_reale"),
        };
        for (int j = 0; j < testi.Length; j++)
        {
            _griglia!.Controls.Add(new Label
            {
                Text = testi[j],
                AutoSize = false,
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleCenter,
                ForeColor = _colori.TestoTenue,
                Margin = RigaModello.StaccoRiga,
            }, j, 0);
        }
    }

    private void AggiungiRiga(RenamingRule regola, int riga)
    {
        var voce = new RigaModello(
            regola, regola.Id == _scelte.ModelloAttivoId, _u, _colori);
        // The handlers capture this row, so each event reports the row that raised it.
        voce.UsoCambiato += (_, _) => CambiaUso(voce);
        voce.PreferitoCambiato += (_, _) => CambiaPreferito(voce);
        voce.Componi(_griglia!, riga);
        _righe.Add(voce);
    }

    /// <summary>
    /// Senza righe non resta nulla da segnare o da preferire: meglio dirlo che lasciare
    /// una finestra vuota senza spiegazioni.
    /// </summary>
    private void MostraSeVuoto()
    {
        if (_righe.Count > 0) return;

        _area.Controls.Add(new Label
        {
            Text = Testi.Dai("nessun_modello"),
            AutoSize = true,
            ForeColor = _colori.TestoTenue,
            Top = _griglia!.Bottom + _u,
            Left = _u,
        });
    }

    private void CambiaUso(RigaModello cambiata)
    {
        // At most one row is in use. Turning one on clears the others, and turning it off saves an
        // empty id, meaning no model is in use.
        if (cambiata.InUso)
            foreach (var altra in _righe)
                if (!ReferenceEquals(altra, cambiata)) altra.ImpostaUso(false);
        Salva(cambiata.InUso ? cambiata.Regola.Id : "");
    }

    /// <summary>
    /// Il preferito è uno soltanto, come l'uso: la stella vuota resta una richiesta, e se
    /// l'ultima si toglierebbe lasciandolo dov'era sarebbe il pulsante a non rispondere.
    /// </summary>
    private void CambiaPreferito(RigaModello cambiata)
    {
        // Only one favourite is kept. Saving passes the current active id unchanged.
        if (cambiata.Regola.Preferito)
            foreach (var altra in _righe)
                if (!ReferenceEquals(altra, cambiata)) altra.ImpostaPreferito(false);
        Salva(_scelte.ModelloAttivoId);
    }

    private void Salva(string idAttivo)
    {
        // The settings are rebuilt from the rows in their grid order and written at once. Every
        // field not named in the with expression keeps its value.
        _scelte = _scelte with { ModelliRidenominazione = _righe.Select(r => r.Regola).ToList(), ModelloAttivoId = idAttivo };
        Impostazioni.Scrivi(_scelte);
    }

    private void AggiungiRegola()
    {
        // The new empty rule goes last. The grid is rebuilt because the number of rows changes.
        _scelte = _scelte with
        {
            ModelliRidenominazione = [.. _righe.Select(r => r.Regola), new RenamingRule()],
        };
        Impostazioni.Scrivi(_scelte);
        CostruisciGriglia();
    }

    private void RimuoviRegola()
    {
        // Si toglie quella sul modello attivo, e se nessuna lo è l'ultima: prima si cancellava
        // sempre l'ultima, anche quando era proprio quella in uso.
        var daTogliere = _righe.FirstOrDefault(r => r.InUso) ?? _righe.LastOrDefault();
        // With no rows, nothing is removed or written.
        if (daTogliere is null) return;

        _scelte = _scelte with
        {
            ModelliRidenominazione = _righe.Where(r => r != daTogliere).Select(r => r.Regola).ToList(),
            ModelloAttivoId = daTogliere.InUso ? "" : _scelte.ModelloAttivoId,
        };
        Impostazioni.Scrivi(_scelte);
        CostruisciGriglia();
    }

    /// <summary>
    /// Importa regole di rinominazione da un file JSON esterno, accodandole a quelle correnti.
    /// </summary>
    private void Importa()
    {
        using var picker = new OpenFileDialog
        {
            Filter = Testi.Dai("filtro_file_json"),
            Title = Testi.Dai("importa_modelli"),
        };
        if (picker.ShowDialog(this) != DialogResult.OK) return;

        System.Collections.Generic.List<RenamingRule> importate;
        // Qualunque errore nel leggere o nell'interpretare il file, anche un accesso negato,
        // diventa un messaggio.
        try { importate = Modelli.Deserializza(System.IO.File.ReadAllText(picker.FileName)); }
        catch (Exception dettaglio)
        {
            MessageBox.Show(
                this,
                $"{Testi.Dai("file_non_leggibile")}{Environment.NewLine}{dettaglio.Message}",
                Testi.Dai("importazione_non_riuscita"),
                MessageBoxButtons.OK,
                MessageBoxIcon.Warning);
            return;
        }

        // An empty result is reported and nothing is saved.
        if (importate.Count == 0)
        {
            MessageBox.Show(
                this,
                Testi.Dai("file_senza_modelli"),
                Testi.Dai("importazione_non_riuscita"),
                MessageBoxButtons.OK,
                MessageBoxIcon.Warning);
            return;
        }

        // Si aggiungono in fondo, dopo quelle che ci sono già.
        _scelte = _scelte with
        {
            ModelliRidenominazione = _righe.Select(r => r.Regola)
                .Concat(importate)
                .ToList(),
        };
        Impostazioni.Scrivi(_scelte);
        CostruisciGriglia();
    }

    private void Esporta()
    {
        using var picker = new SaveFileDialog
        {
            Filter = Testi.Dai("filtro_file_json"),
            FileName = "modelli-ridenominazione.json",
            Title = Testi.Dai("esporta_modelli"),
        };
        if (picker.ShowDialog(this) != DialogResult.OK) return;

        try
        {
            // The export uses the rules held by the rows, in grid order.
            System.IO.File.WriteAllText(
                picker.FileName,
                Modelli.Serializza(_righe.Select(r => r.Regola)));
        }
        catch (Exception dettaglio) when (dettaglio is System.IO.IOException or UnauthorizedAccessException)
        {
            MessageBox.Show(
                this,
                Testi.Dai("file_non_scrivibile") + Environment.NewLine + dettaglio.Message,
                Testi.Dai("esportazione_non_riuscita"),
                MessageBoxButtons.OK,
                MessageBoxIcon.Warning);
        }
    }
}
