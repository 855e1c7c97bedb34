using System.Drawing;
using System.Windows.Forms;

/// <summary>Voce del menu con la spunta incollata davanti all'icona della funzione, in un'immagine sola.</summary>
public sealed class VoceSpunta : ToolStripMenuItem {
  string _seSpenta;
  string _seAttiva;
  readonly int _lato;
  readonly int _gap;
  Bitmap _iconaFunzione;
  bool _attiva;

  public VoceSpunta(string seSpenta, string seAttiva, Bitmap iconaFunzione, int lato, int gap) : base(seSpenta) {
    _seSpenta = seSpenta;
    _seAttiva = seAttiva;
    _iconaFunzione = iconaFunzione;
    _lato = lato;
    _gap = gap;
    ImageScaling = ToolStripItemImageScaling.None; // l'immagine composta è più larga del riquadro e verrebbe ridotta
  }

  public void MostraStato(bool attiva) {
    _attiva = attiva;
    Text = attiva ? _seAttiva : _seSpenta;
    Ricomponi();
  }

  public void CambiaTesti(string seSpenta, string seAttiva) {
    _seSpenta = seSpenta;
    _seAttiva = seAttiva;
    // Only the text changes; the composed image is kept.
    Text = _attiva ? _seAttiva : _seSpenta;
  }

  public void CambiaIcona(Bitmap nuova) {
    var vecchia = _iconaFunzione;
    _iconaFunzione = nuova;
    Ricomponi();
    // The old bitmap is disposed only after the new image has been composed.
    vecchia.Dispose(); // la precedente sta soltanto su questa voce
  }

  void Ricomponi() {
    // The check mark exists only while the item is active. Comporre copies its pixels, so it can
    // be disposed right away.
    using var spunta = _attiva ? Icone.Spunta(_lato, Tavolozza.VerdeAttivo) : null;
    // The new image is assigned before the old one is disposed, so the item never shows a disposed
    // bitmap.
    var prima = Image;
    Image = Icone.Comporre(spunta, _iconaFunzione, _lato, _gap); // spunta e funzione in un'immagine sola
    prima?.Dispose(); // la precedente sta soltanto a questa voce
  }
}

/// <summary>Disegna il menu con i colori della tavolozza: evidenza con gli angoli tondi, separatori sottili, nessuna colonna delle immagini.</summary>
public sealed class RenderizzatoreMenu : ToolStripProfessionalRenderer {
  readonly int _raggioEvidenza;
  readonly int _rientro;

  public RenderizzatoreMenu(int raggioEvidenza, int rientro) : base(new ColoriMenu()) {
    _raggioEvidenza = raggioEvidenza;
    _rientro = rientro;
  }

  // niente colonna grigia delle immagini sul bordo del menu
  protected override void OnRenderImageMargin(ToolStripRenderEventArgs e) { }

  protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e) {
    if (e.Item is not ToolStripMenuItem item || !item.Selected || !item.Enabled) return; // niente evidenza sulle voci disattivate
    // estende fino al bordo destro del menu
    var larghezza = e.ToolStrip.ClientSize.Width - item.Bounds.X;
    // Indented by _rientro on both sides: a width of 200 with _rientro 4 gives a 192 px highlight
    // starting at x 4.
    var rettangolo = new Rectangle(_rientro, 0, larghezza - _rientro * 2, item.Height);
    e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
    using var percorso = Arrotonda(rettangolo, _raggioEvidenza);
    using var pennello = new SolidBrush(Tavolozza.Evidenzia);
    e.Graphics.FillPath(pennello, percorso);
  }

  // niente spunta standard, la spunta sta dentro l'immagine della voce
  protected override void OnRenderItemCheck(ToolStripItemImageRenderEventArgs e) { }

  // una linea sottile rientrata ai due lati
  protected override void OnRenderSeparator(ToolStripSeparatorRenderEventArgs e) {
    var meta = e.Item.Height / 2;
    using var tratto = new Pen(Tavolozza.Separatore);
    var larghezza = e.ToolStrip.ClientSize.Width - e.Item.Bounds.X;
    e.Graphics.DrawLine(tratto, _rientro, meta, larghezza - _rientro, meta);
  }

  // immagine a grandezza naturale, centrata in verticale nella riga
  protected override void OnRenderItemImage(ToolStripItemImageRenderEventArgs e) {
    if (e.Image == null) return;
    var x = e.ImageRectangle.X;
    // Row height 28 with a 16 px image gives y 6.
    var y = (e.Item.Height - e.Image.Height) / 2;
    e.Graphics.DrawImage(e.Image, x, y, e.Image.Width, e.Image.Height);
  }

  // testo un filo più sotto del centro della riga
  protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e) {
    // A font 16 px high lowers the text by 4 px.
    var abbassa = e.Item.Font.Height * 0.25f; // un quarto dell'altezza del carattere
    e.TextRectangle = new Rectangle(e.TextRectangle.X, e.TextRectangle.Y + (int)Math.Round(abbassa), e.TextRectangle.Width, e.TextRectangle.Height);
    base.OnRenderItemText(e);
  }

  static System.Drawing.Drawing2D.GraphicsPath Arrotonda(Rectangle r, int raggio) {
    // The arcs assume the rectangle is at least diametro wide and high.
    var diametro = raggio * 2;
    var percorso = new System.Drawing.Drawing2D.GraphicsPath();
    // Corners are added clockwise from top-left so the closed figure does not cross itself.
    percorso.AddArc(r.X, r.Y, diametro, diametro, 180, 90);
    percorso.AddArc(r.Right - diametro, r.Y, diametro, diametro, 270, 90);
    percorso.AddArc(r.Right - diametro, r.Bottom - diametro, diametro, diametro, 0, 90);
    percorso.AddArc(r.X, r.Bottom - diametro, diametro, diametro, 90, 90);
    percorso.CloseFigure();
    return percorso;
  }

  // colori presi dalla tavolozza: bordo del menu, sfondo senza la fascia grigia delle immagini, evidenza
  sealed class ColoriMenu : ProfessionalColorTable {
    /// <summary>
    /// Read on every paint, so a new Tavolozza.Carica shows at the next repaint.
    /// </summary>
    public override Color MenuBorder => Tavolozza.Bordo;
    public override Color ToolStripDropDownBackground => Tavolozza.Fondo;
    public override Color ImageMarginGradientBegin => Tavolozza.Fondo;
    public override Color ImageMarginGradientMiddle => Tavolozza.Fondo;
    public override Color ImageMarginGradientEnd => Tavolozza.Fondo;
    public override Color MenuItemSelected => Tavolozza.Evidenzia;
    public override Color MenuItemBorder => Tavolozza.Evidenzia;
  }
}
