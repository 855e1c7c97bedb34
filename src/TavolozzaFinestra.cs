using System;
using System.Drawing;
using System.Runtime.InteropServices;

/// <summary>
/// I colori e gli aspetti delle finestre, scelti una sola volta e poi resi uguali ovunque.
/// Senza questo la finestra delle impostazioni resta la più vecchia di windows xp, perché
/// è lei a fare (quasi) tutto. Le altre erano già passate al tema chiaro o scuro: così
/// l'app sembrava fatta da due parti diverse che si erano stufate l'una dell'altra.
///
/// Il tema scuro di windows, sotto, è quello di sempre: l'ufficio scuro è per chi ci lavora
/// otto ore, non una bizzarria da sviluppatori (ADR 0003).
/// </summary>
public sealed class TavolozzaFinestra
{
    public Color Sfondo { get; private init; }
    public Color Testo { get; private init; }

    /// <summary>Le scritture di servizio: esempi, anteprime, i titoli non cliccabili.</summary>
    public Color TestoTenue { get; private init; }
    public Color SfondoCasella { get; private init; }

    /// <summary>La riga del modello che è <strong>in uso</strong>: diverso da "selezionato",
    /// che è quella su cui si sta lavorando e non significa niente di più (ADR 0007).</summary>
    public Color Evidenzia { get; private init; }

    /// <summary>La tinta degli elementi scelti: la pillola del tema a finestra aperta, quella
    /// del linguaggio puntato. Windows forms non rispetta l'accento di sistema (0067) e la sua
    /// opzione diventava di un azzurro di fine anni '90. Il blu è quello del tasto principal
    /// della riga per aprire le date e degli altri tasti nelle stesse finestre: se si sceglie
    /// un tema nuovo, si sceglie in tutti. L'evidenziatura di uso resta la soglia verde: vedere
    /// verde e vedere blu devono continuare a significare cose diverse (ADR 0007).</summary>
    public static Color Accento { get; } = Color.FromArgb(0, 103, 192);

    public Color Linea { get; private init; }
    public bool Chiaro { get; private init; }

    /// <summary>
    /// Each call builds a new palette for the chosen theme. Only Accento is static, so it is the
    /// same in light and dark.
    /// </summary>
    public static TavolozzaFinestra Per(bool chiaro) => new()
    {
        Chiaro = chiaro,
        Sfondo = chiaro ? Color.FromArgb(255, 255, 255) : Color.FromArgb(32, 32, 32),
        Testo = chiaro ? Color.FromArgb(60, 60, 60) : Color.FromArgb(240, 240, 240),
        TestoTenue = chiaro ? Color.FromArgb(90, 90, 90) : Color.FromArgb(185, 185, 185),
        SfondoCasella = chiaro ? Color.FromArgb(246, 246, 246) : Color.FromArgb(45, 45, 45),
        Evidenzia = chiaro ? Color.FromArgb(235, 235, 235) : Color.FromArgb(55, 55, 55),
        Linea = chiaro ? Color.FromArgb(198, 198, 198) : Color.FromArgb(78, 78, 78),
    };

    /// <summary>
    /// Windows non chiede mai a un'applicazione se è chiara, se "i temi si toccano": legge un
    /// numero dal registro e basta. Le finestre, quindi, il tema scuro lo vedevano solo se
    /// la loro intestazione glie lo permetteva: e non tutte passano da chi l'ha deciso, l'assistente
    /// lo fa pure per le sue (termini senza numbered=true, privacy, timbratura). Senza, l'intestazione
    /// restava di colore sbagliato, con l'effetto di essere scegliendo di rovinare la finestra
    /// invece di aggiustarla (0071).
    /// </summary>
    public static void BarraTitolo(IntPtr finestra, bool scura)
    {
        // With no window handle there is nothing to tell Windows, so the call is skipped.
        if (finestra == IntPtr.Zero) return;
        // The attribute takes a 32-bit integer, 1 for a dark caption and 0 for a light one. The
        // light case is sent too, so switching back to light also reaches the caption.
        int l = scura ? 1 : 0;
        // 20: DWMWA_USE_IMMERSIVE_DARK_MODE, l'intestazione scura.
        DwmSetWindowAttribute(finestra, 20, ref l, Marshal.SizeOf<int>());
    }

    /// <summary>
    /// The returned result is ignored by BarraTitolo. If the call fails, the caption stays as
    /// Windows drew it.
    /// </summary>
    [DllImport("dwmapi.dll", EntryPoint = "DwmSetWindowAttribute")]
    private static extern int DwmSetWindowAttribute(
        nint finestra, int attributo, ref int valore, int misura);
}
