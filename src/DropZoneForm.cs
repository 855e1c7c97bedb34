/*
 * Receives dropped files and Outlook items and passes them in batches to Elaboratore.Elabora on a
 * worker thread, so the window stays responsive. OnDragDrop either takes file paths directly or
 * first writes each Outlook item to the Drop Zone folder through SalvaElementiOutlook and Salva.
 * Accoda then adds the paths to _coda. ElaboraCoda drains _coda one group at a time, and _inCorso
 * keeps a single loop running, so drops that arrive meanwhile only update the queue count. The
 * status is kept as a delegate in _stato, so a rebuild in Costruisci shows it again in the current
 * language.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Windows.Forms;
using IDataObject = System.Windows.Forms.IDataObject;

/// <summary>
/// La finestra Drop Zone: vi si rilasciano email, elementi di Outlook e file. Si elaborano in
/// coda, un gruppo alla volta e in sottofondo, così la finestra resta libera di riceverne altri.
/// </summary>
public class DropZoneForm : Form
{
    private readonly Finestra _principale;
    /// <summary>
    /// Paths waiting for the next group, each flagged with whether it came from Outlook; only
    /// Accoda and ElaboraCoda touch it, both on the UI thread.
    /// </summary>
    private readonly List<(string Percorso, bool DaOutlook)> _coda = new();
    /// <summary>
    /// True while ElaboraCoda's loop runs; Accoda checks it so that a second loop never starts
    /// alongside the first.
    /// </summary>
    private bool _inCorso;
    // lo stato si ricompone a ogni richiesta, così segue anche un cambio di lingua
    private Func<string> _stato = () => Testi.Dai("stato_pronto");
    private Label? _etichettaStato;
    private Label? _etichettaCoda;
    /// <summary>
    /// Replaced in Costruisci from the saved theme; the title bar colour is chosen from its Chiaro
    /// flag.
    /// </summary>
    private TavolozzaFinestra _colori = TavolozzaFinestra.Per(true);

    public DropZoneForm(Finestra principale)
    {
        _principale = principale;
        Icon = IconaApp.Finestra();
        StartPosition = FormStartPosition.CenterScreen;
        MaximizeBox = false;
        AutoScaleMode = AutoScaleMode.None;
        AllowDrop = true;
        // The tray menu owned by the main window is reused here, so right-clicking the Drop Zone
        // shows the same items.
        ContextMenuStrip = principale.MenuContestuale;
        Costruisci();
    }

    protected override void OnHandleCreated(EventArgs e)
    {
        base.OnHandleCreated(e);
        // The title bar can only be themed once a window handle exists; Costruisci repeats the
        // call when it runs after this point.
        TavolozzaFinestra.BarraTitolo(Handle, !_colori.Chiaro);
    }

    /// <summary>Tutta l'interfaccia, da capo, nella lingua e nel tema correnti.</summary>
    public void Costruisci()
    {
        var scelte = Impostazioni.Leggi();
        _colori = TavolozzaFinestra.Per(scelte.TemaChiaro);
        // Layout stays suspended while the old controls are disposed and the new ones added, and
        // resumes once the whole tree is in place.
        SuspendLayout();
        while (Controls.Count > 0) Controls[0].Dispose();

        Font = new Font(Testi.Carattere, 9f);
        RightToLeft = Testi.DaDestraASinistra ? RightToLeft.Yes : RightToLeft.No;
        // The font height is the unit for every size and margin, so the window scales with the
        // font: with a 15-pixel height the client area is 390 by 360.
        int u = Font.Height;
        Text = Application.ProductName;
        BackColor = _colori.Sfondo;
        ForeColor = _colori.Testo;
        TopMost = scelte.DropZoneInPrimoPiano;
        ClientSize = new Size(u * 26, u * 24);

        // l'area tratteggiata: la busta e le due scritte, centrate
        var area = new PannelloTratteggiato { Dock = DockStyle.Fill, Margin = new Padding(u) };
        // The two 50% rows above and below share the spare height equally, which centres the three
        // auto-sized rows (icon, bold line, hint) in the dashed area.
        var centro = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 1, RowCount = 5, BackColor = Color.Transparent };
        centro.RowStyles.Add(new RowStyle(SizeType.Percent, 50));
        for (int i = 0; i < 3; i++) centro.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        centro.RowStyles.Add(new RowStyle(SizeType.Percent, 50));
        centro.Controls.Add(new IconaBusta { Size = new Size(u * 5, u * 5), Anchor = AnchorStyles.None }, 0, 1);
        centro.Controls.Add(Scritta(Testi.Dai("rilascia_qui"), _colori.Testo, new Font(Font, FontStyle.Bold)), 0, 2);
        centro.Controls.Add(Scritta(Testi.Dai("spiegazione_temporanea"), _colori.TestoTenue, Font), 0, 3);
        area.Controls.Add(centro);

        _etichettaStato = new Label { AutoSize = true, MaximumSize = new Size(u * 24, 0), ForeColor = _colori.Testo };
        _etichettaCoda = new Label { AutoSize = true, ForeColor = _colori.TestoTenue };
        var inPrimoPiano = new ToggleSwitch { Checked = scelte.DropZoneInPrimoPiano, AccessibleName = Testi.Dai("mantieni_in_primo_piano") };
        inPrimoPiano.CheckedChanged += (_, _) =>
        {
            // Settings are read again before writing, so only this flag changes and values written
            // meanwhile by the main window are kept.
            Impostazioni.Scrivi(Impostazioni.Leggi() with { DropZoneInPrimoPiano = inPrimoPiano.Checked });
            TopMost = inPrimoPiano.Checked;
        };
        var impostazioni = new LinkLabel { Text = Testi.Dai("apri_le_impostazioni"), AutoSize = true, LinkColor = TavolozzaFinestra.Accento };
        impostazioni.LinkClicked += (_, _) => _principale.Mostra();

        // The footer has two columns only for the toggle and its label; the status, queue and link
        // rows span both.
        var piede = new TableLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, ColumnCount = 2, Padding = new Padding(u, 0, u, u) };
        piede.Controls.Add(_etichettaStato, 0, 0);
        piede.SetColumnSpan(_etichettaStato, 2);
        piede.Controls.Add(_etichettaCoda, 0, 1);
        piede.SetColumnSpan(_etichettaCoda, 2);
        piede.Controls.Add(inPrimoPiano, 0, 2);
        piede.Controls.Add(new Label { Text = Testi.Dai("mantieni_in_primo_piano"), AutoSize = true, Anchor = AnchorStyles.Left, ForeColor = _colori.Testo }, 1, 2);
        piede.Controls.Add(impostazioni, 0, 3);
        piede.SetColumnSpan(impostazioni, 2);

        // l'area riempie quello che il piede lascia: si aggiunge prima perché si dispone per ultima
        var cornice = new Panel { Dock = DockStyle.Fill, Padding = new Padding(u) };
        cornice.Controls.Add(area);
        Controls.Add(cornice);
        Controls.Add(piede);
        // Dropping onto any child control, not only onto the form background, reaches the same
        // drag handlers.
        foreach (Control controllo in Controls) Accetta(controllo);
        ResumeLayout();
        // Re-evaluates the current status delegate, so the message reappears in the new language;
        // it must follow the creation of the two labels, which MostraStato dereferences.
        MostraStato(_stato);
        if (IsHandleCreated) TavolozzaFinestra.BarraTitolo(Handle, !_colori.Chiaro);
    }

    private static Label Scritta(string testo, Color colore, Font carattere) => new Label
    {
        Text = testo,
        AutoSize = true,
        Anchor = AnchorStyles.None,
        TextAlign = ContentAlignment.MiddleCenter,
        ForeColor = colore,
        Font = carattere,
        BackColor = Color.Transparent,
    };

    // tutta la finestra accetta quello che vi si rilascia, non solo lo sfondo
    private void Accetta(Control controllo)
    {
        controllo.AllowDrop = true;
        controllo.DragEnter += (_, e) => OnDragEnter(e);
        controllo.DragDrop += (_, e) => OnDragDrop(e);
        foreach (Control figlio in controllo.Controls) Accetta(figlio);
    }

    protected override void OnDragEnter(DragEventArgs e)
    {
        base.OnDragEnter(e);
        // Every drag is offered as a copy, whatever it carries; unusable content is only reported
        // on drop.
        e.Effect = DragDropEffects.Copy;
    }

    protected override void OnDragDrop(DragEventArgs e)
    {
        base.OnDragDrop(e);
        try
        {
            // Plain file paths are checked first; the file group descriptor format is used only
            // when no file list is present, as with items dragged from Outlook.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
                Accoda((string[])e.Data.GetData(DataFormats.FileDrop), false);
            else if (e.Data.GetDataPresent("FileGroupDescriptorW"))
                Accoda(SalvaElementiOutlook(e.Data), true);
            else
                MostraStato(() => Testi.Dai("nessun_file_utilizzabile") + Formati(e.Data));
        }
        catch (Exception errore)
        {
            // Any failure while reading or saving the dropped data ends up here and is shown in
            // the status line instead of escaping the event handler.
            MostraStato(() => Testi.Dai("impossibile_leggere_trascinati") + errore.Message);
        }
    }

    private static string Formati(IDataObject dati)
    {
        try
        {
            // The list of formats is shown to help tell why a drop was not usable; if the list is
            // empty or cannot be read, a fixed text is shown instead.
            string[] formati = dati.GetFormats();
            return formati.Length > 0 ? string.Join(", ", formati) : Testi.Dai("non_leggibili");
        }
        catch
        {
            return Testi.Dai("non_leggibili");
        }
    }

    /// <summary>
    /// Gli elementi di Outlook non sono file: ciascuno si scrive nella cartella della Drop Zone, col
    /// nome che dà il descrittore o col primo libero dopo di esso.
    /// </summary>
    private static List<string> SalvaElementiOutlook(IDataObject dati)
    {
        string cartella = Impostazioni.Leggi().CartellaDropZone;
        List<string> nomi = NomiDelDescrittore((Stream)dati.GetData("FileGroupDescriptorW"));
        var salvati = new List<string>();
        for (int i = 0; i < nomi.Count; i++)
        {
            // The target path comes from RegoleNome.PrimoLibero over the folder plus the
            // descriptor name, with Elaboratore.Prenota passed in; if writing fails,
            // Elaboratore.TogliIlSegnaposto is called on that path and the exception goes on to
            // OnDragDrop.
            string percorso = RegoleNome.PrimoLibero(Path.Combine(cartella, nomi[i]), Elaboratore.Prenota);
            try { Salva(dati, i, nomi.Count, percorso); }
            catch { Elaboratore.TogliIlSegnaposto(percorso); throw; }
            salvati.Add(percorso);
        }
        return salvati;
    }

    // FILEGROUPDESCRIPTORW: il numero degli elementi, poi un FILEDESCRIPTORW di 592 byte per
    // ciascuno, con il nome (260 caratteri UTF-16) negli ultimi 520
    private static List<string> NomiDelDescrittore(Stream descrittore)
    {
        using var lettore = new BinaryReader(descrittore);
        // The count comes first, as a 32-bit integer, and sets how many 592-byte records follow.
        int quanti = lettore.ReadInt32();
        var nomi = new List<string>();
        for (int i = 0; i < quanti; i++)
        {
            // The name fills the last 520 bytes of each 592-byte record, so the first 72 are
            // skipped: 72 + 520 = 592.
            lettore.ReadBytes(72);
            // The 520 bytes are 260 UTF-16 characters; the name ends at the first null, and
            // whatever follows it is dropped.
            nomi.Add(Encoding.Unicode.GetString(lettore.ReadBytes(520)).Split('\0')[0]);
        }
        return nomi;
    }

    /// <summary>
    /// Scrive l'elemento <paramref name="indice"/> in <paramref name="percorso"/>. Con uno solo basta il
    /// flusso FileContents, se c'è; altrimenti lo dà il GetData del IDataObject COM con quell'indice:
    /// un allegato come flusso, un messaggio di Outlook come storage, che si scrive come file composto.
    /// </summary>
    private static void Salva(IDataObject dati, int indice, int quanti, string percorso)
    {
        // With a single item, the managed FileContents data is used when it is a Stream;
        // otherwise, or with several items, the COM path below asks for the item by index.
        if (quanti == 1 && dati.GetData("FileContents") is Stream contenuto)
        {
            using (contenuto)
            using (FileStream file = File.Create(percorso))
                contenuto.CopyTo(file);
            return;
        }

        // lindex selects which item to fetch; both IStream and IStorage are accepted, and
        // supporto.tymed tells which one came back.
        var formato = new FORMATETC
        {
            cfFormat = (short)DataFormats.GetFormat("FileContents").Id,
            dwAspect = DVASPECT.DVASPECT_CONTENT,
            lindex = indice,
            tymed = TYMED.TYMED_ISTREAM | TYMED.TYMED_ISTORAGE,
        };
        ((System.Runtime.InteropServices.ComTypes.IDataObject)dati).GetData(ref formato, out STGMEDIUM supporto);
        object oggetto = Marshal.GetObjectForIUnknown(supporto.unionmember);
        IStorage? copia = null;
        try
        {
            if (supporto.tymed == TYMED.TYMED_ISTORAGE)
            {
                // STGM_CREATE replaces any file already at the path; the whole storage is copied
                // with no exclusions, then committed so the compound file is written out.
                copia = StgCreateDocfile(percorso, STGM_CREATE | STGM_READWRITE | STGM_SHARE_EXCLUSIVE, 0);
                ((IStorage)oggetto).CopyTo(0, IntPtr.Zero, IntPtr.Zero, copia);
                copia.Commit(0);
            }
            else
            {
                var flusso = (IStream)oggetto;
                // Stat gives the stream size, and the buffer is sized to it before a single Read
                // fills it.
                flusso.Stat(out System.Runtime.InteropServices.ComTypes.STATSTG informazioni, 1);
                var letti = new byte[informazioni.cbSize];
                flusso.Read(letti, letti.Length, IntPtr.Zero);
                File.WriteAllBytes(percorso, letti);
            }
        }
        finally
        {
            // The storage copy, the returned object and the medium are released in finally, even
            // when copying throws, so no COM reference stays held.
            if (copia != null) Marshal.ReleaseComObject(copia);
            Marshal.ReleaseComObject(oggetto);
            ReleaseStgMedium(ref supporto);
        }
    }

    private const int STGM_READWRITE = 0x2, STGM_SHARE_EXCLUSIVE = 0x10, STGM_CREATE = 0x1000;

    [DllImport("ole32.dll", CharSet = CharSet.Unicode, PreserveSig = false)]
    private static extern IStorage StgCreateDocfile(string nome, int modo, int riservato);

    [DllImport("ole32.dll")]
    private static extern void ReleaseStgMedium(ref STGMEDIUM supporto);

    // IStorage nell'ordine della sua tabella fino a Commit; i metodi che non si chiamano tengono solo il posto
    [ComImport, Guid("0000000B-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    private interface IStorage
    {
        void CreateStream();
        void OpenStream();
        void CreateStorage();
        void OpenStorage();
        /// <summary>
        /// With zero exclusions and null arrays, every element of the storage is copied.
        /// </summary>
        void CopyTo(int quantiEsclusi, IntPtr esclusi, IntPtr nomiEsclusi, IStorage destinazione);
        void MoveElementTo();
        void Commit(int modo);
    }

    // i file ricevuti aspettano in coda; se nessun gruppo è in corso, ne parte uno
    private void Accoda(IEnumerable<string> file, bool daOutlook)
    {
        _coda.AddRange(file.Select(percorso => (percorso, daOutlook)));
        // While a group is being processed only the queue count changes; the running loop takes
        // these paths after its current group.
        if (_inCorso) MostraCoda();
        else ElaboraCoda();
    }

    private async void ElaboraCoda()
    {
        _inCorso = true;
        while (_coda.Count > 0)
        {
            // The whole queue is taken as one group and cleared, so anything dropped during
            // processing forms the next group.
            var gruppo = _coda.ToList();
            _coda.Clear();
            MostraStato(() => Testi.Dai("stato_in_corso", gruppo.Count));
            // Elabora runs on a pool thread, and the code after await resumes on the UI thread,
            // where the labels and _coda can be touched; PdfGenerator.Chiudi runs after every
            // group, even when Elabora throws.
            List<string> errori = await Task.Run(() =>
            {
                try { return Elaboratore.Elabora(gruppo.Select(g => g.Percorso)); }
                finally { PdfGenerator.Chiudi(); }
            });
            string cartella = Impostazioni.Leggi().CartellaDropZone;
            // Errors come first; otherwise a group with at least one Outlook item reports the Drop
            // Zone folder those items were saved to, and a group of plain files reports only the
            // count.
            MostraStato(errori.Count > 0 ? () => Testi.Dai("stato_con_errori", errori.Count)
                : gruppo.Any(g => g.DaOutlook) ? () => Testi.Dai("stato_salvati", gruppo.Count, cartella)
                : () => Testi.Dai("stato_fatto", gruppo.Count));
            // Each error gets its own modal message box, and the next group starts only after all
            // of them are dismissed.
            foreach (string errore in errori)
                MessageBox.Show(this, errore, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
        _inCorso = false;
        MostraCoda();
    }

    private void MostraStato(Func<string> stato)
    {
        _stato = stato;
        // The delegate is stored before it is evaluated, so a later Costruisci can show the same
        // status in another language.
        _etichettaStato!.Text = Testi.Dai("stato", _stato());
        MostraCoda();
    }

    /// <summary>
    /// The queue count shows only while a group is running; when idle the label is cleared.
    /// </summary>
    private void MostraCoda() => _etichettaCoda!.Text = _inCorso ? Testi.Dai("file_in_coda", _coda.Count) : "";
}
