using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

// l'icona del programma, letta una volta sola dalle risorse incorporate
public static class IconaApp {
  const string Risorsa = "app.ico";

  static byte[] _contenuto;

  // la finestra prende l'icona nella misura predefinita, l'area di notifica in quella piccola di sistema
  public static Icon Finestra() => Crea(null);
  public static Icon Orologio() => Crea(SystemInformation.SmallIconSize);

  static Icon Crea(Size? misura) {
    try {
      // If the resource is missing, the null is not cached, so the lookup is repeated on each
      // call.
      var dati = _contenuto ??= Leggi();
      if (dati == null) return null;
      // Each icon gets its own stream over the cached bytes. Any failure yields no icon rather
      // than an exception.
      using var flusso = new MemoryStream(dati, writable: false);
      return misura is { } m ? new Icon(flusso, m) : new Icon(flusso);
    } catch { return null; }
  }

  static byte[] Leggi() {
    using var risorsa = Assembly.GetExecutingAssembly().GetManifestResourceStream(Risorsa);
    if (risorsa == null) return null;
    using var copia = new MemoryStream();
    risorsa.CopyTo(copia);
    return copia.ToArray();
  }
}
