/// <summary>
/// Un'email letta da EmailReader: il file d'origine, la cartella di lavoro con il corpo HTML e
/// gli allegati estratti, e i campi dell'intestazione.
/// </summary>
public class EmailModel
{
    public string SourceFilePath { get; set; } = "";
    public string WorkingFolder { get; set; } = "";
    public string HtmlFilePath { get; set; } = "";
    public List<string> Attachments { get; set; } = new List<string>();
    public string From { get; set; } = "";
    public string To { get; set; } = "";
    public string Cc { get; set; } = "";
    public string Subject { get; set; } = "";
    public DateTime? SentDate { get; set; }

    /// <summary>
    /// Cancella la cartella di lavoro con tutto quello che contiene. Gira nei blocchi finally:
    /// un errore qui non deve coprire quello che li ha fatti scattare.
    /// </summary>
    public void EliminaTemporanei()
    {
        try
        {
            if (Directory.Exists(WorkingFolder)) Directory.Delete(WorkingFolder, true);
        }
        catch
        {
        }
    }
}
