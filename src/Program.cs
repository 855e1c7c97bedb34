using System.Threading;

static class Program {
  [STAThread]
  static void Main(string[] args) {
    // file trascinati sull'icona del programma: si elaborano, si mostrano gli errori e si esce
    if (args.Length > 0) {
      var errori = Elaboratore.Elabora(args);
      PdfGenerator.Chiudi();
      foreach (var errore in errori) MessageBox.Show(errore, Application.ProductName);
      return;
    }

    // senza file si apre la finestra; un secondo avvio richiama quella già aperta
    if (!IstanzaUnica.PrimoAvvio()) {
      IstanzaUnica.ChiamaQuelloAperto();
      return;
    }
    Application.EnableVisualStyles();
    Application.SetCompatibleTextRenderingDefault(false);
    var scelte = Impostazioni.Leggi();
    Tavolozza.Carica(scelte.TemaChiaro);
    // il browser si scalda mentre l'utente guarda la finestra
    new Thread(PdfGenerator.Riscalda) { IsBackground = true, Name = "Riscaldamento" }.Start();
    var finestra = new Finestra();
    IstanzaUnica.Ascolta(() => finestra.BeginInvoke(new Action(finestra.Mostra)));
    Application.Run(finestra);
    PdfGenerator.Chiudi();
  }
}
