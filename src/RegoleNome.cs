using System.Globalization;

// le regole del nome finale di un file: quale data, quale modello, e il primo nome libero
public static class RegoleNome {
  // la data personalizzata, se scelta; altrimenti quella data dal chiamante
  public static DateTime Data(Configurazione opzioni, DateTime adesso) =>
    opzioni.UsaDataPersonalizzata ? opzioni.DataPersonalizzata : adesso;

  // solo le email portano una data propria, e conta solo se si rinomina
  public static bool DataDallEmail(Configurazione opzioni, string estensione) {
    var e = estensione.ToLowerInvariant();
    return opzioni.Rinomina && opzioni.UsaDataEmail && (e == ".msg" || e == ".eml");
  }

  // il modello in uso; se nessuno è attivo, quello proposto per primo
  public static RenamingRule? Modello(Configurazione opzioni) =>
    opzioni.ModelliRidenominazione.FirstOrDefault(m => m.Id == opzioni.ModelloAttivoId)
    ?? Modelli.Preferito(opzioni.ModelliRidenominazione);

  // il nome finale con l'estensione: .pdf se si converte, altrimenti quella del file
  public static string Nome(Configurazione opzioni, string nome, string estensione, DateTime quando) {
    var finale = opzioni.ConversionePdf ? ".pdf" : estensione;
    if (!opzioni.Rinomina) return nome + finale;

    var modello = opzioni.UsaModello ? Modello(opzioni) : null;
    if (modello != null) return modello.Prefix + nome + modello.Suffix + finale;
    if (opzioni.UsaPrefissoPersonalizzato && !string.IsNullOrWhiteSpace(opzioni.PrefissoRinomina))
      return opzioni.PrefissoRinomina + nome + finale;
    // "2026-11-10 Fattura.pdf": la data sempre con il calendario gregoriano, qualunque sia la lingua
    return quando.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + " " + nome + finale;
  }

  // il primo percorso che prenota riesce a riservare: percorso, poi "nome (2).ext", "nome (3).ext"...
  public static string PrimoLibero(string percorso, Func<string, bool> prenota) {
    if (prenota(percorso)) return percorso;
    var cartella = Path.GetDirectoryName(percorso) ?? "";
    var nome = Path.GetFileNameWithoutExtension(percorso);
    var estensione = Path.GetExtension(percorso);
    for (var n = 2; ; n++) {
      var candidato = Path.Combine(cartella, nome + " (" + n + ")" + estensione);
      if (prenota(candidato)) return candidato;
    }
  }
}
