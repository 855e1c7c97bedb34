public static class Elaboratore {
  // rinomina o converte ogni file ricevuto; restituisce i messaggi d'errore da mostrare
  public static List<string> Elabora(IEnumerable<string> file) {
    var errori = new List<string>();
    var opzioni = Impostazioni.Leggi();
    // One timestamp for the whole batch, so every file not dated by its e-mail gets the same time.
    var ora = RegoleNome.Data(opzioni, DateTime.Now);
    // With both options off, no file is touched and only this message comes back.
    if (!opzioni.ConversionePdf && !opzioni.Rinomina) {
      errori.Add(Testi.Dai("niente_attivo") + Environment.NewLine + Environment.NewLine
                 + Testi.Dai("niente_attivo_rimedio"));
      return errori;
    }

    foreach (var percorso in file) {
      var sorgente = percorso;
      try {
        sorgente = Path.GetFullPath(sorgente);
        // A dropped path that no longer exists is skipped with no message.
        if (!File.Exists(sorgente)) continue;
        var estensione = Path.GetExtension(sorgente);
        var senzaPunto = estensione.ToLowerInvariant();
        // A file that is already a PDF is never converted again, only renamed.
        var opzioniDelFile = senzaPunto == ".pdf"
                             ? opzioni with { ConversionePdf = false }
                             : opzioni;

        EmailModel email = null;
        var quando = ora;
        string destinazione = null;
        var fatto = false;
        try {
          if (RegoleNome.DataDallEmail(opzioni, senzaPunto)) {
            email = EmailReader.Load(sorgente);
            quando = email.SentDate ?? ora;
          }
          var nomeFinale = RegoleNome.Nome(opzioniDelFile, Path.GetFileNameWithoutExtension(sorgente), estensione, quando);
          var percorsoFinale = Path.Combine(Path.GetDirectoryName(sorgente) ?? "", nomeFinale);
          // Without conversion, a file that already has its final name is left alone, case
          // ignored.
          if (!opzioniDelFile.ConversionePdf && string.Equals(percorsoFinale, sorgente, StringComparison.OrdinalIgnoreCase)) continue;

          // prenotazione atomica di un nome non preso: se due elaborazioni cercano lo stesso percorso
          // libero, solo una riesce davvero a crearlo
          destinazione = RegoleNome.PrimoLibero(percorsoFinale, Prenota);

          if (opzioniDelFile.ConversionePdf) {
            fatto = Convertitore.Converti(sorgente, destinazione, email, opzioni.AccodaAllegati);
            if (!fatto) errori.Add(Testi.Dai("formato_non_supportato", sorgente));
          } else {
            // overwrite is required because Prenota has already created an empty file at
            // destinazione; without it the move would fail on that file.
            File.Move(sorgente, destinazione, overwrite: true);
            fatto = true;
          }
        } finally {
          // un documento non scritto non deve restare a bloccare il suo nome
          if (!fatto && destinazione != null) TogliIlSegnaposto(destinazione);
          // The e-mail's temporary files are removed whether the step succeeded or not.
          email?.EliminaTemporanei();
        }
      } catch (Exception errore) {
        Registro.Scrivi("Conversione fallita: " + sorgente, errore);
        errori.Add(Testi.Dai("non_possibile_elaborare", Path.GetFileName(sorgente)) + Environment.NewLine + Environment.NewLine
                   + errore.Message + Environment.NewLine + Environment.NewLine
                   + Testi.Dai("dettagli_tecnici", Registro.Percorso));
      }
    }
    return errori;
  }

  // prova a creare davvero il percorso, senza sovrascriverne uno esistente: l'apertura è atomica, nessun
  // altro può prendersi lo stesso nome fra il controllo e la scrittura
  internal static bool Prenota(string percorso) {
    try {
      using (new FileStream(percorso, FileMode.CreateNew, FileAccess.Write, FileShare.None)) return true;
    } catch (IOException) when (File.Exists(percorso)) {
      return false;
    }
  }

  /// <summary>
  /// Cleanup errors are swallowed so they cannot replace the error that caused the cleanup.
  /// </summary>
  internal static void TogliIlSegnaposto(string percorso) { try { if (File.Exists(percorso)) File.Delete(percorso); } catch { } }
}
