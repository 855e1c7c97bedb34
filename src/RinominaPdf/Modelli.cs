using System.Text.Json;
using System.Text.Json.Serialization;

namespace RinominaPdf;

// Un modello di rinomina: un nome possibile per i PDF ricevuti, composto da un prefisso,
// dal nome originale del file, da un suffisso e dall'estensione.
//
// La regola "preferita" è al più una: se più modelli sono segnati, prevale l'ultimo.
public class RenamingRule
{
    /// <summary>
    /// Only one rule should have this set. Reading and saving clear every other flag and keep the
    /// last one in the list.
    /// </summary>
    public bool Preferito { get; set; }

    // Un identificatore proprio, che non dipende dal contenuto del modello.
    public string Id { get; set; } = Guid.NewGuid().ToString();

    public string Prefix { get; set; } = "";
    public string Suffix { get; set; } = "";
}

// Lettura e scrittura dei modelli di rinomina, in un file nella cartella delle impostazioni.
public static class Modelli
{
    // Il percorso del file, calcolato una sola volta.
    public static string File { get; } = Path.Combine(Impostazioni.Cartella, "modelli.json");

    /// <summary>
    /// Never means every property is written, even default values such as false or an empty prefix.
    /// </summary>
    private static readonly JsonSerializerOptions Formato = new() { WriteIndented = true, DefaultIgnoreCondition = JsonIgnoreCondition.Never };

    // Legge i modelli salvati. Mai un metodo che lancia: in caso di errore torna un elenco vuoto.
    public static List<RenamingRule> Leggi()
    {
        try
        {
            // A missing file gives an empty list. Read errors are handled by the catch below.
            return System.IO.File.Exists(File) ? Deserializza(System.IO.File.ReadAllText(File)) : [];
        }
        catch
        {
            return [];
        }
    }

    public static void Scrivi(IEnumerable<RenamingRule> modelli) => Impostazioni.ScriviIntero(File, Serializza(modelli));

    public static List<RenamingRule> Deserializza(string json)
    {
        if (string.IsNullOrWhiteSpace(json)) return [];

        List<RenamingRule>? letti;
        // A JSON "null" literal gives null rather than an exception, so it is checked next.
        try { letti = JsonSerializer.Deserialize<List<RenamingRule>>(json); }
        catch (JsonException) { return []; }
        if (letti == null) return [];

        // Una voce senza identificatore, o con uno già visto, ne riceve uno nuovo.
        var visti = new HashSet<string>();
        // The first rule with a given Id keeps it. For example, Ids A, A and blank become A, a new
        // Guid and another new Guid.
        foreach (var r in letti)
            if (string.IsNullOrWhiteSpace(r.Id) || !visti.Add(r.Id)) r.Id = Guid.NewGuid().ToString();

        return SoloUnPreferito(letti);
    }

    /// <summary>
    /// ToList copies the list but not the rules, so clearing extra flags also changes the caller's
    /// objects.
    /// </summary>
    public static string Serializza(IEnumerable<RenamingRule> modelli) => JsonSerializer.Serialize(SoloUnPreferito(modelli.ToList()), Formato);

    // Se più regole hanno `Preferito` a true, prevale l'ultima; le altre tornano a false.
    public static List<RenamingRule> SoloUnPreferito(List<RenamingRule> modelli)
    {
        var trovato = false;
        // The loop walks backwards, so the last marked rule survives. With flags at 0, 2 and 3,
        // only 3 stays true.
        for (var i = modelli.Count - 1; i >= 0; i--)
            if (modelli[i].Preferito)
            {
                if (trovato) modelli[i].Preferito = false;
                else trovato = true;
            }

        return modelli;
    }

    // Il modello che va proposto per primo agli allegati, o `null` se nessuno è segnato.
    public static RenamingRule? Preferito(IEnumerable<RenamingRule> modelli) => modelli.FirstOrDefault(m => m.Preferito);
}
