using System.Runtime.InteropServices;
using System.Text.Json;
using System.Text.Json.Serialization;

/// <summary>
/// The user's preferences as seen by the rest of the app. Immutable so a caller can't edit the
/// settings behind the window's back; Impostazioni.Leggi gives a snapshot, Impostazioni.Scrivi persists one.
/// </summary>
public record Configurazione
{
    public bool ConversionePdf { get; init; } = true;
    public bool UsaDataPersonalizzata { get; init; } = false;
    public bool UsaDataEmail { get; init; } = false;
    public DateTime DataPersonalizzata { get; init; } = DateTime.Now;
    public bool UsaPrefissoPersonalizzato { get; init; } = false;
    public string PrefissoRinomina { get; init; } = "";
    public bool TemaChiaro { get; init; } = true;
    public bool Rinomina { get; init; } = true;
    public bool AccodaAllegati { get; init; } = false;
    public bool DropZone { get; init; } = false;
    public bool DropZoneAllAvvio { get; init; } = false;
    public bool DropZoneInPrimoPiano { get; init; } = false;
    public bool UsaModello { get; init; } = false;
    public string ModelloAttivoId { get; init; } = "";
    public string Lingua { get; init; } = "en";
    public List<RenamingRule> ModelliRidenominazione { get; init; } = [];
    /// <summary>
    /// Required, so every construction site must choose a drop folder explicitly; Predefinita is
    /// the usual source.
    /// </summary>
    public required string CartellaDropZone { get; init; }
}

/// <summary>
/// Reading and writing user settings, plus the Desktop fallback used on first start or when a stored
/// path no longer resolves. Kept free of any UI so both windows can share it.
/// </summary>
public static class Impostazioni
{
    public static string Cartella { get; } = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DrangAndPrint");
    public static string File { get; } = Path.Combine(Cartella, "impostazioni.json");
    // Il formato precedente: una riga per opzione, accesa se a ON.
    // Resta solo per la migrazione, poi non se ne scrive più.
    public static string FileVecchio { get; } = Path.Combine(Cartella, "impostazioni.txt");

    private static readonly JsonSerializerOptions Formato = new()
    {
        WriteIndented = true,
        DefaultIgnoreCondition = JsonIgnoreCondition.Never
    };

    // Il JSON scritto da Serializza. I modelli di ridenominazione stanno in un file a parte.
    private sealed class SuFile
    {
        public bool ConversionePdf { get; set; } = true;
        public bool UsaDataPersonalizzata { get; set; }
        public bool UsaDataEmail { get; set; }
        public DateTime? DataPersonalizzata { get; set; }
        public bool UsaPrefissoPersonalizzato { get; set; }
        public string? PrefissoRinomina { get; set; }
        public bool? UsaModello { get; set; }
        public bool TemaChiaro { get; set; } = true;
        public bool Rinomina { get; set; } = true;
        public bool AccodaAllegati { get; set; }
        public bool DropZone { get; set; }
        public bool DropZoneAllAvvio { get; set; }
        public bool DropZoneInPrimoPiano { get; set; }
        public string? ModelloAttivoId { get; set; }
        public string? Lingua { get; set; }
        public string? CartellaDropZone { get; set; }
    }

    /// <summary>
    /// The current settings; falls back to sensible defaults on the first run or if the file is
    /// corrupt. A saved Drop Zone folder that no longer exists is reset to the Desktop default
    /// rather than trusted blindly.
    /// </summary>
    public static Configurazione Leggi()
    {
        Configurazione scelte = LeggiScelte();
        List<RenamingRule> modelli = Modelli.Leggi();
        // An active template id that no longer matches a saved template is cleared, so callers
        // never look up an id that is missing from ModelliRidenominazione.
        string modelloAttivo = modelli.Exists(m => m.Id == scelte.ModelloAttivoId)
            ? scelte.ModelloAttivoId
            : "";
        scelte = scelte with { ModelliRidenominazione = modelli, ModelloAttivoId = modelloAttivo };

        // A stored drop folder that was deleted or moved is replaced by the Desktop, as is an
        // empty one such as the "" Deserializza yields when the key is missing.
        if (string.IsNullOrWhiteSpace(scelte.CartellaDropZone) || !Directory.Exists(scelte.CartellaDropZone))
        {
            scelte = scelte with { CartellaDropZone = CartellaPredefinita() };
        }

        // The UI language is switched as a side effect of every read, so text follows the loaded
        // settings.
        Testi.Imposta(scelte.Lingua);
        return scelte;
    }

    private static Configurazione LeggiScelte()
    {
        try
        {
            if (System.IO.File.Exists(File))
            {
                return Deserializza(System.IO.File.ReadAllText(File));
            }

            // Il vecchio impostazioni.txt si converte nel formato nuovo.
            // Una sola volta: dopo questo Salva il file nuovo esiste e il vecchio non viene più
            // consultato.
            if (System.IO.File.Exists(FileVecchio))
            {
                Configurazione importata = DeserializzaTesto(System.IO.File.ReadAllLines(FileVecchio));
                // Only the settings file is written here; template files are left alone unless
                // none exists yet, so templates already saved in the new format are not
                // overwritten by old data.
                Salva(importata);
                // I modelli salvati nel formato vecchio vanno nel loro file, se non esiste già.
                if (importata.ModelliRidenominazione.Count > 0 && !System.IO.File.Exists(Modelli.File))
                {
                    Modelli.Scrivi(importata.ModelliRidenominazione);
                }
                return importata;
            }
        }
        catch
        {
            // Impostazioni corrotte: ricominciare dai valori predefiniti è meglio di non avviarsi.
        }
        return Predefinita(CartellaPredefinita());
    }

    /// <summary>
    /// Salva le impostazioni e i modelli di ridenominazione in un colpo solo.
    /// </summary>
    public static void Scrivi(Configurazione c)
    {
        // Settings are saved before templates; if the second write fails, the settings file is
        // already updated.
        Salva(c);
        Modelli.Scrivi(c.ModelliRidenominazione ?? []);
    }

    private static void Salva(Configurazione c)
    {
        ScriviIntero(File, Serializza(c));
    }

    /// <summary>
    /// Write-and-move-into-place, because a non-atomic write that fails mid-way leaves a half-written
    /// file behind, and Deserializza silently falls back to defaults on a corrupt file — the
    /// user's settings vanish without warning instead of the save failing cleanly.
    /// </summary>
    internal static void ScriviIntero(string percorso, string contenuto)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(percorso)!);
        // Temp file first, then move into place — non-atomic first-write can leave half-written
        // settings behind if the process dies mid-save.
        string temp = percorso + "." + Guid.NewGuid().ToString("N") + ".tmp";
        try
        {
            System.IO.File.WriteAllText(temp, contenuto);
            // Move with overwrite replaces the target in one step, so a reader sees either the old
            // file or the new one, never a partial write.
            System.IO.File.Move(temp, percorso, true);
        }
        finally
        {
            // The temp file is left behind only when WriteAllText or Move failed. After a
            // successful move it no longer exists.
            try
            {
                if (System.IO.File.Exists(temp))
                {
                    System.IO.File.Delete(temp);
                }
            }
            catch
            {
                // Best-effort cleanup.
            }
        }
    }

    // Le impostazioni predefinite, usate al primo avvio o quando il file è illeggibile. DropZone resta
    // spento; la cartella è quella data dal chiamante.
    public static Configurazione Predefinita(string cartellaDropZone) => new()
    {
        ConversionePdf = true,
        UsaDataPersonalizzata = false,
        UsaDataEmail = false,
        DataPersonalizzata = DateTime.Now,
        UsaPrefissoPersonalizzato = false,
        PrefissoRinomina = "",
        UsaModello = false,
        TemaChiaro = true,
        Rinomina = true,
        AccodaAllegati = false,
        DropZone = false,
        DropZoneAllAvvio = false,
        DropZoneInPrimoPiano = false,
        ModelloAttivoId = "",
        Lingua = "en",
        ModelliRidenominazione = [],
        CartellaDropZone = cartellaDropZone
    };

    /// <summary>Converte il testo salvato nell'oggetto Configurazione. Un JSON illeggibile dà le
    /// impostazioni predefinite piuttosto che un errore, così un file rovinato non blocca l'app.</summary>
    public static Configurazione Deserializza(string json)
    {
        SuFile? file;
        try
        {
            // A literal "null" JSON also deserializes to null and is handled the same way as
            // unreadable text.
            file = JsonSerializer.Deserialize<SuFile>(json);
        }
        catch (JsonException)
        {
            file = null;
        }

        // Missing or unreadable content gives SuFile's own defaults: PDF conversion, light theme
        // and renaming on.
        file ??= new SuFile();
        return new Configurazione
        {
            ConversionePdf = file.ConversionePdf,
            UsaDataPersonalizzata = file.UsaDataPersonalizzata,
            UsaDataEmail = file.UsaDataEmail,
            DataPersonalizzata = file.DataPersonalizzata ?? DateTime.Now,
            UsaPrefissoPersonalizzato = file.UsaPrefissoPersonalizzato,
            PrefissoRinomina = file.PrefissoRinomina ?? "",
            // File senza UsaModello: si usava un modello se ne era indicato uno attivo.
            UsaModello = file.UsaModello ?? !string.IsNullOrWhiteSpace(file.ModelloAttivoId),
            TemaChiaro = file.TemaChiaro,
            Rinomina = file.Rinomina,
            AccodaAllegati = file.AccodaAllegati,
            DropZone = file.DropZone,
            DropZoneAllAvvio = file.DropZoneAllAvvio,
            DropZoneInPrimoPiano = file.DropZoneInPrimoPiano,
            ModelloAttivoId = file.ModelloAttivoId ?? "",
            Lingua = file.Lingua ?? "en",
            ModelliRidenominazione = [],
            CartellaDropZone = file.CartellaDropZone ?? ""
        };
    }

    /// <summary>Converte le impostazioni nel testo da salvare su file.</summary>
    public static string Serializza(Configurazione c)
    {
        var file = new SuFile
        {
            ConversionePdf = c.ConversionePdf,
            UsaDataPersonalizzata = c.UsaDataPersonalizzata,
            UsaDataEmail = c.UsaDataEmail,
            DataPersonalizzata = c.DataPersonalizzata,
            UsaPrefissoPersonalizzato = c.UsaPrefissoPersonalizzato,
            PrefissoRinomina = c.PrefissoRinomina,
            UsaModello = c.UsaModello,
            TemaChiaro = c.TemaChiaro,
            Rinomina = c.Rinomina,
            AccodaAllegati = c.AccodaAllegati,
            DropZone = c.DropZone,
            DropZoneAllAvvio = c.DropZoneAllAvvio,
            DropZoneInPrimoPiano = c.DropZoneInPrimoPiano,
            ModelloAttivoId = c.ModelloAttivoId,
            Lingua = c.Lingua,
            CartellaDropZone = c.CartellaDropZone
        };

        return JsonSerializer.Serialize(file, Formato);
    }

    /// <summary>
    /// Il formato vecchio, solo per la migrazione: una riga per opzione, in ordine fisso. La
    /// quindicesima riga, se c'è, contiene i modelli di ridenominazione in JSON.
    /// </summary>
    public static Configurazione DeserializzaTesto(string[] righe)
    {
        DateTime data;
        // Every line is checked against the array length, so a truncated old file still loads.
        // Missing on/off lines mean "off", except renaming and the light theme, which default to
        // on.
        if (righe.Length < 4 || !DateTime.TryParse(righe[3], out data))
        {
            data = DateTime.Now;
        }

        List<RenamingRule> modelli = righe.Length > 14
            ? Modelli.Deserializza(righe[14])
            : [];

        return new Configurazione
        {
            ConversionePdf = righe.Length > 0 && righe[0] == "PDF",
            UsaDataPersonalizzata = righe.Length > 1 && righe[1] == "USE_DATE",
            UsaDataEmail = righe.Length > 2 && righe[2] == "USE_MAIL_DATE",
            DataPersonalizzata = data,
            Rinomina = righe.Length < 5 || righe[4] != "RENAME_OFF",
            AccodaAllegati = righe.Length > 5 && righe[5] == "ATTACH_ON",
            DropZone = righe.Length > 6 && righe[6] == "DROPZONE_ON",
            DropZoneAllAvvio = righe.Length > 7 && righe[7] == "DZ_START_ON",
            DropZoneInPrimoPiano = righe.Length > 8 && righe[8] == "DZ_TOP_ON",
            CartellaDropZone = righe.Length > 9 ? righe[9] : "",
            // Righe opzionali: i file scritti prima che esistessero restano validi.
            TemaChiaro = righe.Length < 11 || righe[10] == "THEME_LIGHT",
            UsaPrefissoPersonalizzato = righe.Length > 11 && righe[11] == "PREFIX_CUSTOM_ON",
            PrefissoRinomina = righe.Length > 12 ? righe[12] : "",
            ModelloAttivoId = righe.Length > 13 ? righe[13] : "",
            // Un GUID nella riga del modello attivo vuol dire che si usava un modello salvato.
            UsaModello = righe.Length > 13 && !string.IsNullOrWhiteSpace(righe[13]),
            ModelliRidenominazione = modelli
        };
    }

    /// <summary>Il Desktop dell'utente secondo la shell, anche se reindirizzato; altrimenti quello sotto il profilo.</summary>
    public static string CartellaPredefinita()
    {
        // Un Desktop reindirizzato non sta sotto il profilo utente: il percorso vero lo conosce la shell.
        IntPtr pCarico = IntPtr.Zero;
        try
        {
            // SHGetKnownFolderPath returns 0 (S_OK) on success. The returned string is allocated
            // by COM and must be freed with FreeCoTaskMem, even when it is not used.
            if (SHGetKnownFolderPath(IdCartellaPredefinita, 0, IntPtr.Zero, out pCarico) == 0)
            {
                string? reale = Marshal.PtrToStringUni(pCarico);
                if (!string.IsNullOrWhiteSpace(reale) && Directory.Exists(reale))
                {
                    return reale;
                }
            }
        }
        catch
        {
            // Si ripiega sul percorso sotto il profilo, qui sotto.
        }
        finally
        {
            if (pCarico != IntPtr.Zero)
            {
                Marshal.FreeCoTaskMem(pCarico);
            }
        }

        // This fallback is built without checking that it exists, so callers may receive a path
        // that is not on disk.
        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Desktop");
    }

    /// <summary>FOLDERID_Desktop, secondo la tabella di KNOWNFOLDERID.</summary>
    private static readonly Guid IdCartellaPredefinita = new("B4BFCC3A-DB2C-424C-B029-7FE99A87C641");

    [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
    private static extern int SHGetKnownFolderPath(in Guid id, uint opzioni, IntPtr utente, out IntPtr percorso);
}
