using MsgReader;
using MsgReader.Mime;
using MsgReader.Mime.Header;
using MsgReader.Outlook;

/// <summary>
/// Extracts the HTML body and attached files from .eml and .msg email files using MsgReader.
/// </summary>
public static class EmailReader
{
    /// <summary>
    /// Each call extracts into its own GUID-named subfolder of the temp directory, so two emails
    /// dropped at once never overwrite each other's body or attachments. On success the folder is
    /// handed to the caller through WorkingFolder; it is removed here only when extraction fails.
    /// </summary>
    public static EmailModel Load(string file)
    {
        string folderDiLavoro = Path.Combine(Path.GetTempPath(), "D&P_project", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folderDiLavoro);

        try
        {
            return Estrai(file, folderDiLavoro);
        }
        catch
        {
            try
            {
                Directory.Delete(folderDiLavoro, true);
            }
            catch
            {
                // Ripulitura best-effort: nulla deve mascherare l'eccezione originale.
            }
            // A bare throw keeps the original stack trace, which a failed Directory.Delete must
            // not replace.
            throw;
        }
    }

    private static EmailModel Estrai(string file, string folderDiLavoro)
    {
        // ExtractToFolder may return null; treating that as an empty list lets the fallback below
        // handle an email with nothing extracted.
        string[] estratti = new Reader().ExtractToFolder(file, folderDiLavoro) ?? [];

        // If no .html or .htm was extracted, the expected name is derived from the source file
        // ("Mail.msg" becomes "Mail.html"), and the existence check below decides whether a
        // plain-text body has to stand in for it.
        string htmlFile = estratti.FirstOrDefault(path =>
            path.EndsWith(".html", StringComparison.OrdinalIgnoreCase) ||
            path.EndsWith(".htm", StringComparison.OrdinalIgnoreCase))
            ?? Path.Combine(folderDiLavoro, Path.GetFileNameWithoutExtension(file) + ".html");

        if (!File.Exists(htmlFile))
        {
            string? corpoTesto = estratti.FirstOrDefault(path =>
                path.EndsWith(".txt", StringComparison.OrdinalIgnoreCase));

            // A plain-text body is wrapped in a pre block with pre-wrap so line breaks survive
            // conversion. HtmlEncode keeps a "<" in the text from being read as markup.
            if (corpoTesto != null && File.Exists(corpoTesto))
            {
                string corpo = File.ReadAllText(corpoTesto);
                htmlFile = Path.Combine(folderDiLavoro, Path.GetFileNameWithoutExtension(file) + ".html");
                File.WriteAllText(htmlFile,
                    "<html><body><pre style='white-space:pre-wrap;font-family:Calibri,Arial,sans-serif;'>" +
                    System.Net.WebUtility.HtmlEncode(corpo) + "</pre></body></html>");
            }
            else
            {
                // With no HTML and no .txt body there is nothing to convert, so the email is
                // rejected instead of producing an empty PDF.
                throw new FileNotFoundException("Impossibile trovare il corpo HTML estratto.", htmlFile);
            }
        }

        return new EmailModel
        {
            SourceFilePath = file,
            WorkingFolder = folderDiLavoro,
            HtmlFilePath = htmlFile,
            Attachments = estratti
                .Where(path => !EFileDelCorpo(path, htmlFile))
                .ToList(),
            From = string.Empty,
            To = string.Empty,
            Cc = string.Empty,
            Subject = string.Empty,
            SentDate = ReadSentDate(file)
        };
    }

    /// <summary>
    /// Every .html or .htm counts as body, not only the chosen one. A .txt counts as body only when
    /// it shares the body's base name, so an attached "notes.txt" still stays an attachment.
    /// </summary>
    private static bool EFileDelCorpo(string percorso, string htmlFile)
    {
        if (percorso.EndsWith(".html", StringComparison.OrdinalIgnoreCase) ||
            percorso.EndsWith(".htm", StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        return percorso.EndsWith(".txt", StringComparison.OrdinalIgnoreCase) &&
            string.Equals(
                Path.GetFileNameWithoutExtension(percorso),
                Path.GetFileNameWithoutExtension(htmlFile),
                StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Reads the sent date from an .eml (Date: header) or .msg (PR_CLIENT_SUBMIT_TIME) file.
    /// </summary>
    private static DateTime? ReadSentDate(string file)
    {
        try
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();

            if (ext == ".msg")
            {
                using var msg = new MsgReader.Outlook.Storage.Message(file);

                // SentOn maps to PR_CLIENT_SUBMIT_TIME, which only exists in Sent Items.
                // Emails in the inbox or received from a CC are missing it, so fall back
                // to ReceivedOn.
                DateTimeOffset? sentOn = msg.SentOn ?? msg.ReceivedOn;
                return sentOn?.LocalDateTime;
            }

            if (ext == ".eml")
            {
                var msg = MsgReader.Mime.Message.Load(new FileInfo(file));
                DateTimeOffset? dateSent = msg.Headers?.DateSent;
                // A Date header that parses to DateTime.MinValue is treated as missing. Otherwise
                // it would become a year-0001 file name instead of falling back to now.
                return (dateSent.HasValue && dateSent.Value.UtcDateTime != DateTime.MinValue)
                    ? dateSent.Value.LocalDateTime
                    : null;
            }
        }
        catch
        {
            // Any read failure means "no date", and the caller then falls back to the current
            // time.
            return null;
        }

        return null;
    }

    /// <summary>
    /// Reads the account the email belongs to, to build the folder path from.
    /// For a .msg this is the mailbox owner (ReceivedBy); for a .eml it's the
    /// address it was delivered to. Returns null when it can't be determined.
    /// </summary>
    public static string? ReadAccountName(string file)
    {
        try
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();

            if (ext == ".msg")
            {
                using var msg = new MsgReader.Outlook.Storage.Message(file);
                // Candidates are tried in order: mailbox owner, then the account sent on behalf
                // of, then the sender, taking the display name before the address each time.
                return PrimoNomeUtile(
                    msg.ReceivedBy?.DisplayName, msg.ReceivedBy?.Email,
                    msg.SenderRepresenting?.DisplayName, msg.SenderRepresenting?.Email,
                    msg.Sender?.DisplayName, msg.Sender?.Email);
            }

            if (ext == ".eml")
            {
                MessageHeader? headers = MsgReader.Mime.Message.Load(new FileInfo(file)).Headers;
                if (headers == null) return null;

                // Delivered-To/X-Original-To name the mailbox the message arrived in, but relays
                // preserve other people's on a copy, so these must be tried before To/From.
                foreach (string nome in new[] { "Delivered-To", "X-Original-To", "Envelope-To" })
                {
                    string? valore = IntestazioneSconosciuta(headers, nome);
                    if (!string.IsNullOrWhiteSpace(valore))
                    {
                        // These headers may carry a display name, so only the address inside the
                        // angle brackets is kept.
                        return SoloIndirizzo(valore);
                    }
                }

                // Only the first To recipient is considered. A message with several recipients is
                // therefore filed under whoever is listed first.
                var destinatario = headers.To?.FirstOrDefault();
                return PrimoNomeUtile(destinatario?.DisplayName, destinatario?.Address);
            }
        }
        catch
        {
            return null;
        }

        return null;
    }

    /// <summary>
    /// Primo valore che non sia solo spazi, rifinito. Null se tutti sono vuoti.
    /// </summary>
    public static string? PrimoNomeUtile(params string?[] candidati)
    {
        foreach (string? candidato in candidati)
        {
            if (!string.IsNullOrWhiteSpace(candidato))
            {
                return candidato.Trim();
            }
        }
        return null;
    }

    /// <summary>
    /// Legge un'intestazione che MsgReader non riconosce, cercandola senza distinguere maiuscole.
    /// </summary>
    private static string? IntestazioneSconosciuta(MessageHeader intestazioni, string nome)
    {
        var raccolta = intestazioni.UnknownHeaders;
        if (raccolta == null) return null;

        // Header names are case-insensitive per RFC 5322, so a "delivered-to" written in lower
        // case must still match.
        foreach (string chiave in raccolta.AllKeys)
        {
            if (string.Equals(chiave, nome, StringComparison.OrdinalIgnoreCase))
            {
                return raccolta[chiave];
            }
        }
        return null;
    }

    /// <summary>
    /// Toglie nome e parentesi angolari, lasciando solo l'indirizzo: "Nome &lt;utente@example.com&gt;" -&gt; "utente@example.com".
    /// </summary>
    private static string SoloIndirizzo(string valore)
    {
        valore = valore.Trim();
        // LastIndexOf picks the final angle-bracket pair, so a display name that itself contains
        // "<" does not cut the address short. A value without a complete pair is only trimmed.
        int apre = valore.LastIndexOf('<');
        int chiude = valore.LastIndexOf('>');
        if (apre >= 0 && chiude > apre)
        {
            valore = valore.Substring(apre + 1, chiude - apre - 1);
        }
        return valore.Trim();
    }

    /// <summary>
    /// Reads the sender display name and subject from an .msg or .eml file.
    /// Returns (null, null) if the file can't be read — callers should treat this as
    /// "no values to compare against" rather than an error.
    /// </summary>
    public static (string? SenderName, string? Subject) ReadSenderAndSubject(string file)
    {
        try
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();

            if (ext == ".msg")
            {
                using var msg = new MsgReader.Outlook.Storage.Message(file);
                // Unlike ReadAccountName, ReceivedBy is skipped here, so the sender shown is the
                // one who sent the message, not the mailbox it landed in.
                string? sender = PrimoNomeUtile(
                    msg.SenderRepresenting?.DisplayName, msg.SenderRepresenting?.Email,
                    msg.Sender?.DisplayName, msg.Sender?.Email);
                return (sender, msg.Subject);
            }

            if (ext == ".eml")
            {
                var msg = MsgReader.Mime.Message.Load(new FileInfo(file));
                var from = msg.Headers?.From;
                string? sender = PrimoNomeUtile(from?.DisplayName, from?.Address);
                return (sender, msg.Headers?.Subject);
            }
        }
        catch
        {
            return (null, null);
        }

        return (null, null);
    }
}
