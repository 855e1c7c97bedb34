namespace RinominaPdf;

// Una riga della tabella dei modelli: "in uso", la stella, prefisso, esempio, suffisso, anteprima.
// Vi si aggiorna l'anteprima del nome, e ne cambia l'aspetto (colore, grassetto) a seconda
// che il modello sia messo in uso.
public sealed class RigaModello
{
    // Il nome usato per l'anteprima del modello.
    public const string NomeEsempio = "Fattura";

    public RenamingRule Regola { get; }

    private readonly CheckBox _inUso;
    private readonly Button _stella;
    private readonly TextBox _prefisso;
    private readonly Label _esempio;
    private readonly TextBox _suffisso;
    private readonly Label _anteprima;
    private readonly TavolozzaFinestra _colori;
    private readonly int _latoStella;

    public event EventHandler? UsoCambiato;
    public event EventHandler? PreferitoCambiato;

    /// <summary>
    /// u is the base size in pixels. With u = 20, the checkbox is 20×20, the star button is 30×30
    /// and the star is 22.
    /// </summary>
    public RigaModello(RenamingRule regola, bool inUso, int u, TavolozzaFinestra colori)
    {
        Regola = regola;
        _colori = colori;

        _inUso = new CheckBox { Checked = inUso, AutoSize = false, Size = new Size(u, u), Anchor = AnchorStyles.None, ForeColor = colori.Testo, AccessibleName = "Usa questo modello" };
        _inUso.CheckedChanged += AllaSpunta;

        // La stella si disegna a mano, centrata nel pulsante.
        _latoStella = (int)Math.Round(u * 1.1);
        _stella = new Button { FlatStyle = FlatStyle.Flat, Size = new Size((int)Math.Round(u * 1.5), (int)Math.Round(u * 1.5)), Anchor = AnchorStyles.None, BackColor = Color.Transparent, Padding = new Padding(0), AccessibleName = "Segna come preferito" };
        // The image is made and disposed on every paint, so it always shows the current flag and
        // colour.
        _stella.Paint += (_, disegno) =>
        {
            using var i = Icone.Stella(_latoStella, _colori.Testo, Regola.Preferito);
            disegno.Graphics.DrawImage(i, (_stella.Width - i.Width) / 2, (_stella.Height - i.Height) / 2);
        };
        _stella.FlatAppearance.BorderSize = 0;
        _stella.FlatAppearance.MouseOverBackColor = colori.Evidenzia;
        // This flips only this rule's flag. No other row is changed here.
        _stella.Click += (_, _) =>
        {
            Regola.Preferito = !Regola.Preferito;
            AggiornaStella();
            PreferitoCambiato?.Invoke(this, EventArgs.Empty);
        };

        _prefisso = Casella(regola.Prefix, u, colori, "Prefisso");
        // Typing writes straight into the rule, so the rule always matches the boxes.
        _prefisso.TextChanged += (_, _) => { Regola.Prefix = _prefisso.Text; AggiornaAnteprima(); };

        _esempio = new Label { Text = NomeEsempio, AutoSize = false, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, ForeColor = colori.Testo, Margin = StaccoRiga };

        _suffisso = Casella(regola.Suffix, u, colori, "Suffisso");
        _suffisso.TextChanged += (_, _) => { Regola.Suffix = _suffisso.Text; AggiornaAnteprima(); };

        // The left padding is u/2 and the right is u/3. With u = 20 these are 10 and 6 pixels.
        _anteprima = new Label { AutoSize = false, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, Padding = new Padding(u / 2, 0, u / 3, 0), Margin = StaccoRiga };

        // Text was set in the initialisers before the handlers were attached, so no TextChanged
        // fired. These calls draw the first state.
        AggiornaStella();
        AggiornaAnteprima();
    }

    // Lo stato della spunta "in uso", per sapere se almeno un modello è attivo.
    public bool InUso => _inUso.Checked;

    /// <summary>
    /// The columns are fixed from 0 to 5, in the order the row lists them.
    /// </summary>
    public void Componi(TableLayoutPanel griglia, int riga)
    {
        griglia.Controls.Add(_inUso, 0, riga);
        griglia.Controls.Add(_stella, 1, riga);
        griglia.Controls.Add(_prefisso, 2, riga);
        griglia.Controls.Add(_esempio, 3, riga);
        griglia.Controls.Add(_suffisso, 4, riga);
        griglia.Controls.Add(_anteprima, 5, riga);
    }

    // Messo dall'esterno: la spunta si aggiorna senza risegnalare l'evento a chi l'ha chiesto.
    public void ImpostaUso(bool inUso)
    {
        // If nothing changes, the preview is not rebuilt.
        if (_inUso.Checked == inUso) return;

        // Unhooking the handler stops UsoCambiato from being raised. The preview is then refreshed
        // by hand, because AllaSpunta is skipped.
        _inUso.CheckedChanged -= AllaSpunta;
        _inUso.Checked = inUso;
        _inUso.CheckedChanged += AllaSpunta;
        AggiornaAnteprima();
    }

    /// <summary>
    /// Unlike a click on the star, this does not raise PreferitoCambiato.
    /// </summary>
    public void ImpostaPreferito(bool preferito)
    {
        Regola.Preferito = preferito;
        AggiornaStella();
    }

    private void AllaSpunta(object? mittente, EventArgs e)
    {
        AggiornaAnteprima();
        UsoCambiato?.Invoke(this, EventArgs.Empty);
    }

    public static Padding StaccoRiga { get; } = new(0, 1, 0, 1);

    private static TextBox Casella(string testo, int u, TavolozzaFinestra colori, string nome) => new()
    {
        Text = testo,
        Anchor = AnchorStyles.Left | AnchorStyles.Right,
        Margin = new Padding(u / 3, 0, u / 3, 0),
        BorderStyle = BorderStyle.FixedSingle,
        BackColor = colori.SfondoCasella,
        ForeColor = colori.Testo,
        AccessibleName = nome,
    };

    // Ridisegna la stella.
    private void AggiornaStella() => _stella.Invalidate();

    // L'anteprima del nome: in grassetto e nel colore d'accento quando il modello è in uso,
    // in colore tenue quando non lo è.
    private void AggiornaAnteprima()
    {
        // The extension is always ".pdf". For example, prefix "A-" and suffix "-x" give
        // "A-Fattura-x.pdf".
        _anteprima.Text = _prefisso.Text + NomeEsempio + _suffisso.Text + ".pdf";
        _anteprima.ForeColor = _inUso.Checked ? TavolozzaFinestra.Accento : _colori.TestoTenue;
        var vecchio = _anteprima.Font;
        _anteprima.Font = new Font(vecchio, _inUso.Checked ? FontStyle.Bold : FontStyle.Regular);
        // Il carattere sostituito è uno dei nostri, tranne la prima volta, quando è quello predefinito.
        if (!ReferenceEquals(vecchio, Control.DefaultFont)) vecchio.Dispose();
    }
}
