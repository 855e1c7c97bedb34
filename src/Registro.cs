// il registro degli errori, un file di testo nella cartella delle impostazioni
public static class Registro {
  public static string Percorso { get; } = Path.Combine(Impostazioni.Cartella, "registro.txt");

  // aggiunge una voce datata con il messaggio e il testo intero dell'eccezione; mai un'eccezione,
  // perché chi la chiama sta già gestendo un errore
  public static void Scrivi(string messaggio, Exception errore) {
    try {
      Directory.CreateDirectory(Impostazioni.Cartella);
      File.AppendAllText(Percorso, "[" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "] " + messaggio + Environment.NewLine
                                   + errore + Environment.NewLine + Environment.NewLine);
    } catch { }
  }
}
