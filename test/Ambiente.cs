using System.Runtime.CompilerServices;

// Le prove condividono la cartella delle impostazioni: una alla volta.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Ambiente
{
    // Prima di ogni uso di Impostazioni la cartella delle impostazioni va in una cartella temporanea.
    [ModuleInitializer]
    internal static void Inizia() =>
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", NuovaCartella());

    public static string NuovaCartella()
    {
        string cartella = Path.Combine(Path.GetTempPath(), "dp-prova-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(cartella);
        return cartella;
    }

    // Scrive da zero le impostazioni che la prova vuole, sulle predefinite.
    public static Configurazione Scelte(Func<Configurazione, Configurazione> cambia)
    {
        Directory.CreateDirectory(Impostazioni.Cartella);
        foreach (string file in new[] { Impostazioni.File, Impostazioni.FileVecchio, Modelli.File })
            File.Delete(file);
        Configurazione scelte = cambia(Impostazioni.Predefinita(NuovaCartella()));
        Impostazioni.Scrivi(scelte);
        return scelte;
    }

    // Come l'avvio con i file: Elabora, poi il browser si chiude.
    public static List<string> Elabora(params string[] file)
    {
        try { return Elaboratore.Elabora(file); }
        finally { PdfGenerator.Chiudi(); }
    }

    // tutti i controlli di una finestra, a ogni profondità
    public static IEnumerable<Control> Controlli(Control contenitore) =>
        contenitore.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Controlli(c)));
}
