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
  }
}
