using System.Drawing;

// i colori del programma, tutti in un posto: Carica sceglie la tavolozza del tema chiaro o di quello scuro
public static class Tavolozza {
  public static Color Fondo { get; private set; }
  public static Color Bordo { get; private set; }
  public static Color Testo { get; private set; }
  public static Color Icona { get; private set; }
  public static Color Separatore { get; private set; }
  public static Color Evidenzia { get; private set; }

  /// <summary>
  /// Must be called before anything is drawn; until then every colour is Color.Empty. The menu
  /// reads these properties at paint time, but bitmaps already drawn keep their old colour.
  /// </summary>
  public static void Carica(bool chiaro) {
    Fondo = chiaro ? Color.FromArgb(255, 255, 255) : Color.FromArgb(33, 33, 33);
    Bordo = chiaro ? Color.FromArgb(200, 200, 200) : Color.FromArgb(48, 48, 48);
    Testo = chiaro ? Color.FromArgb(33, 33, 33) : Color.FromArgb(245, 245, 245);
    Icona = chiaro ? Color.FromArgb(100, 100, 100) : Color.FromArgb(189, 189, 189);
    Separatore = chiaro ? Color.FromArgb(200, 200, 200) : Color.FromArgb(56, 56, 56);
    Evidenzia = chiaro ? Color.FromArgb(220, 220, 220) : Color.FromArgb(45, 45, 45);
  }

  // il verde “in vigore” del pulsante acceso ha un solo valore per entrambi i temi
  public static Color VerdeAttivo { get; } = Color.FromArgb(76, 175, 80);
}
