using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Playwright;
using System.Text.RegularExpressions;

// Genera i PDF finali tramite Playwright (Chromium) che renderizza l'HTML con Header e numeri di pagina nativi.
// Due fasi: al PDF prodotto si accodano, volendo, gli allegati della stessa email, e poi si aggiungono i metadati.
// Riscaldare evita l'avvio a freddo del browser alla prima conversione.
public static class PdfGenerator
{
    // Cartella consentita alla pagina nel momento corrente, letta dal gestore delle richieste: cambia a ogni
    // messaggio e resta condivisa, quindi l'accesso alla pagina e' mutuamente esclusivo (sotto). Vuota = la
    // navigazione verso i file viene bloccata per intero.
    private static volatile string _cartellaConsentita = "";
    /// <summary>
    /// The page lock is always taken before the browser lock (see Chiudi and StampaAsync →
    /// OttieniPagina); taking them in the other order elsewhere could deadlock.
    /// </summary>
    private static readonly SemaphoreSlim _accessoPagina = new SemaphoreSlim(1, 1);
    private static readonly SemaphoreSlim _accessoBrowser = new SemaphoreSlim(1, 1);

    // Gli allegati si convertono e accodano solo fino a questo annidamento.
    private const int MassimoAnnidamento = 3;

    public static void Save(EmailModel mail, string pdfFile, bool includiAllegati = false, int profondita = 0)
    {
        SalvaAsync(mail, pdfFile).GetAwaiter().GetResult();

        // Gli allegati non vengono incollati nella pagina mentre si stampa l'email, ma convertiti e aggiunti
        // in coda al PDF gia' fatto.
        if (includiAllegati && profondita < MassimoAnnidamento)
            AccodaAllegati(mail, pdfFile, profondita);

        // Order matters: metadata is written last, onto the final file, because the merge builds a
        // new document that would drop it.
        ScriviMetadatiPdf(mail, pdfFile);
    }

    // Riconverte gli allegati e li accoda a pdfFile. La profondita' limita la ricorsione sulle email allegate.
    private static void AccodaAllegati(EmailModel mail, string pdfFile, int profondita)
    {
        try
        {
            // The e-mail PDF is always first; Unisci treats index 0 as mandatory.
            List<string> documenti = new List<string> { pdfFile };
            string corpo = File.Exists(mail.HtmlFilePath) ? File.ReadAllText(mail.HtmlFilePath) : "";
            int n = 0;

            foreach (string allegato in mail.Attachments)
            {
                // Counted before the skips, so each converted file keeps a distinct suffix by
                // position: e.g. the third attachment becomes "name_allegato3.pdf" even if the
                // first two were skipped.
                n++;
                if (!File.Exists(allegato)) continue;

                // Quelli inclusi nell'HTML del corpo sono gia' stati stampati sopra: accodarli li duplicherebbe.
                string nome = Regex.Escape(Path.GetFileName(allegato));
                // Matches only a src attribute followed directly by the file name, with optional
                // quote; a name referenced through a path prefix is not recognised and gets
                // appended.
                if (Regex.IsMatch(corpo, "src\\s*=\\s*[\"']?" + nome, RegexOptions.IgnoreCase)) continue;

                if (Path.GetExtension(allegato).Equals(".pdf", StringComparison.OrdinalIgnoreCase))
                {
                    documenti.Add(allegato);
                    continue;
                }

                // Il PDF convertito va in WorkingFolder, mai nella cartella dell'allegato.
                string pdfAllegato = Path.Combine(mail.WorkingFolder, Path.GetFileNameWithoutExtension(allegato) + "_allegato" + n + ".pdf");
                try
                {
                    // Passes profondita + 1 so an e-mail attached inside an e-mail stops recursing
                    // once MassimoAnnidamento (3) is reached.
                    if (Convertitore.Converti(allegato, pdfAllegato, null, true, profondita + 1) && File.Exists(pdfAllegato))
                        documenti.Add(pdfAllegato);
                }
                catch
                {
                    // Un allegato che non si riesce a convertire non deve far perdere il PDF dell'email.
                }
            }

            // With only the e-mail itself in the list nothing is rewritten.
            if (documenti.Count > 1) Unisci(documenti, pdfFile);
        }
        catch
        {
            // Il PDF dell'email esiste gia': gli allegati non sono una condizione per salvarlo.
        }
    }

    // Si unisce in un file a parte e solo a fine lavoro esso sostituisce quello definitivo,
    // cosicche' un'unione non riuscita non lascia un PDF a meta'.
    private static void Unisci(List<string> documenti, string destinazione)
    {
        string temporaneo = destinazione + ".unione.tmp";
        try
        {
            using (Document documento = new Document())
            using (FileStream fs = new FileStream(temporaneo, FileMode.Create, FileAccess.Write))
            {
                PdfSmartCopy copia = new PdfSmartCopy(documento, fs);
                documento.Open();
                for (int i = 0; i < documenti.Count; i++)
                {
                    // L'email base deve esserci sempre; un allegato che non si legge va solo saltato.
                    try
                    {
                        using (PdfReader lettore = new PdfReader(documenti[i]))
                            copia.AddDocument(lettore);
                    }
                    catch when (i == 0) { throw; }
                    catch { }
                }
                documento.Close();
            }
            // Overwrites the final file only after the merged document has been fully closed.
            File.Move(temporaneo, destinazione, true);
        }
        finally
        {
            try { if (File.Exists(temporaneo)) File.Delete(temporaneo); } catch { }
        }
    }

    // Metadati leggibili dai gestori documenti di Windows. Se non si riesce a scriverli il PDF resta valido.
    private static void ScriviMetadatiPdf(EmailModel mail, string pdfFile)
    {
        string temporaneo = null;
        try
        {
            string oggetto = EmailReader.ReadSenderAndSubject(mail.SourceFilePath).Item2;
            // An empty or blank subject falls back to the PDF file name without extension.
            string titolo = string.IsNullOrWhiteSpace(oggetto) ? Path.GetFileNameWithoutExtension(pdfFile) : oggetto;

            temporaneo = pdfFile + ".meta.tmp";
            using (PdfReader lettore = new PdfReader(pdfFile))
            using (FileStream fs = new FileStream(temporaneo, FileMode.Create, FileAccess.Write))
            using (PdfStamper timbro = new PdfStamper(lettore, fs))
            {
                // Starts from the existing Info so entries already written by the browser are kept
                // unless overwritten below.
                var info = lettore.Info;
                info["Author"] = EmailReader.PrimoNomeUtile(
                    EmailReader.ReadAccountName(mail.SourceFilePath),
                    Environment.UserName);
                info["Title"] = titolo;
                info["Creator"] = "Drag & Print";
                info["Producer"] = "Drag & Print";
                timbro.MoreInfo = info;
            }
            // The reader and stamper are disposed before this line, so pdfFile is no longer open
            // when it is replaced.
            File.Move(temporaneo, pdfFile, true);
        }
        catch
        {
            // I metadati sono un rifinimento, non possono impedire il salvataggio del PDF.
        }
        finally
        {
            try { if (temporaneo != null && File.Exists(temporaneo)) File.Delete(temporaneo); } catch { }
        }
    }

    // --- Motore Playwright (Edge/Chrome headless) ---

    private static readonly string[] ParametriBrowser = { "--disable-gpu", "--renderer-process-limit=1" };

    // Chiude la pagina riusata (e il contesto che la ospita) e il browser, a fine conversione: altrimenti Chromium
    // resta appeso tra una conversione e l'altra. La prossima chiamata riapre tutto da zero.
    public static void Chiudi()
    {
        // Si prendono entrambi i lock, cosi' nessuna stampa in corso trova la pagina chiusa a meta'.
        _accessoPagina.Wait();
        try
        {
            _accessoBrowser.Wait();
            // Calls the non-waiting variant because the browser lock is already held here;
            // OttieniBrowser would wait on it forever.
            try { ChiudiSenzaAttesa(); } finally { _accessoBrowser.Release(); }
        }
        finally
        {
            _accessoPagina.Release();
        }
    }

    private static void ChiudiSenzaAttesa()
    {
        try { _browser?.CloseAsync().GetAwaiter().GetResult(); } catch { }
        try { _playwright?.Dispose(); } catch { }

        // Fields are cleared even if closing threw, so the next call always starts a new session
        // instead of reusing a half-closed one.
        _pagina = null; _contesto = null; _browser = null; _playwright = null;
    }

    private static IPlaywright _playwright;
    private static IBrowser _browser;

    private static async Task<IBrowser> OttieniBrowser()
    {
        // Il lock impedisce che due chiamate aprano ciascuna un proprio browser. Rilasciato anche su
        // fallimento, cosi' la prossima chiamata riprova da zero invece di restare bloccata.
        await _accessoBrowser.WaitAsync();
        try { return await OttieniBrowserSenzaAttesa(); } finally { _accessoBrowser.Release(); }
    }

    private static async Task<IBrowser> OttieniBrowserSenzaAttesa()
    {
        // Browser ancora connesso: si riusa. Altrimenti si scarica la sessione precedente prima di crearne una nuova.
        if (_browser != null && _browser.IsConnected) return _browser;

        if (_browser != null)
        {
            // A disconnected browser is not closed, only its Playwright instance is disposed
            // before a new one is made.
            try { _playwright?.Dispose(); } catch { }
            _browser = null; _playwright = null;
        }

        // Covers a Playwright instance left without a browser, so two instances never live at
        // once.
        if (_playwright != null) { try { _playwright.Dispose(); } catch { } _playwright = null; }

        _playwright = await Playwright.CreateAsync();
        try
        {
            // Headless: si prova prima Microsoft Edge installato (canale msedge), altrimenti si ripiega
            // sul Chromium di Playwright.
            try
            {
                _browser = await _playwright.Chromium.LaunchAsync(new BrowserTypeLaunchOptions
                {
                    Headless = true,
                    Channel = "msedge",
                    Args = ParametriBrowser
                });
            }
            catch
            {
                _browser = await _playwright.Chromium.LaunchAsync(new BrowserTypeLaunchOptions
                {
                    Headless = true,
                    Args = ParametriBrowser
                });
            }
        }
        catch
        {
            // Nessun oggetto Playwright mezzo creato resta in giro: la prossima richiesta riparte da capo.
            try { _playwright?.Dispose(); } catch { }
            _playwright = null; _browser = null;
            // Rethrown so StampaAsync discards the page and the caller sees the failure.
            throw;
        }

        return _browser;
    }

    // Pagina riusata per ogni HTML: la si crea una volta, senza viewport fissa e senza JavaScript.
    private static IBrowserContext _contesto;
    private static IPage _pagina;

    private static async Task SalvaAsync(EmailModel mail, string pdfFile)
    {
        string paginaHtml = ComponiPaginaHtml(mail);

        string htmlFile = Path.Combine(mail.WorkingFolder, "complete_email.html");
        File.WriteAllText(htmlFile, paginaHtml);

        // Trailing separator: senza, "C:\Temp\Drag_Pipe" si accetterebbe anche per "C:\Temp\Drag_Pipe_2".
        await StampaAsync(
            Path.GetFullPath(mail.WorkingFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar,
            Path.GetFullPath(htmlFile),
            pdfFile);
    }

    private static async Task StampaAsync(string cartellaConsentita, string fileHtml, string pdfFile)
    {
        // The HTML is loaded through a file: URI, which the route filter lets through only while
        // this folder is set.
        string indirizzo = new Uri(fileHtml).AbsoluteUri;

        await _accessoPagina.WaitAsync();
        try
        {
            IPage pagina = await OttieniPagina();

            // La cartella si apre solo per la durata della stampa di questa pagina.
            _cartellaConsentita = cartellaConsentita;

            try
            {
                await pagina.GotoAsync(indirizzo, new PageGotoOptions { WaitUntil = WaitUntilState.Load });

                await pagina.PdfAsync(new PagePdfOptions
                {
                    Path = pdfFile,
                    Format = "A4",
                    PrintBackground = true,
                    PreferCSSPageSize = true,
                    // Header vuoto e solo numero di pagina senza altro testo nel footer.
                    DisplayHeaderFooter = true,
                    HeaderTemplate = "<span></span>",
                    FooterTemplate = "<div style=\"width:100%; text-align:center; font-family:Calibri,Arial,sans-serif; font-size:15px; color:#000;\"><span class=\"pageNumber\"></span></div>",
                    Margin = new Margin { Top = "12mm", Bottom = "12mm", Left = "12mm", Right = "12mm" }
                });
            }
            catch
            {
                // Pagina e contesto sopravvivono a una chiamata: dopo un fallimento si scartano, cosi' non
                // fanno fallire anche le stampe successive.
                _cartellaConsentita = "";
                // Discarding here only closes the context; the browser stays, and the next
                // OttieniPagina builds a fresh context on it.
                await ScartaPagina();
                throw;
            }

            // La pagina torna vuota; se non ci riesce viene scartata.
            _cartellaConsentita = "";
            // Navigating away while the folder is already cleared means any request still issued
            // by the old page is aborted rather than served.
            try { await pagina.GotoAsync("about:blank"); }
            catch { await ScartaPagina(); }
        }
        finally { _cartellaConsentita = ""; _accessoPagina.Release(); }
    }

    // La chiamata deve avvenire con _accessoPagina preso.
    private static async Task<IPage> OttieniPagina()
    {
        IBrowser browser = await OttieniBrowser();

        // Si riusa solo se non e' stata chiusa e appartiene al browser corrente.
        if (_pagina != null && !_pagina.IsClosed && _contesto?.Browser == browser) return _pagina;

        await ScartaPagina();
        IBrowserContext contesto = await browser.NewContextAsync(new BrowserNewContextOptions
        {
            // Niente viewport fissa: il PDF usa la propria misura di pagina.
            ViewportSize = null,
            JavaScriptEnabled = false
        });

        // Nessuna risorsa si scarica in rete: passano solo quelle ammesse da RotteConsentite.
        await contesto.RouteAsync("**/*", RotteConsentite);

        IPage pagina = await contesto.NewPageAsync();
        _contesto = contesto;
        _pagina = pagina;
        return pagina;
    }

    private static async Task ScartaPagina()
    {
        IBrowserContext vecchio = _contesto;
        _pagina = null;
        _contesto = null;
        try { if (vecchio != null) await vecchio.CloseAsync(); } catch { }
    }

    // Scalda il motore convertendo un'email minima in una cartella temporanea usa e getta, cosi' la prima
    // conversione vera non parte dal freddo.
    public static void Riscalda()
    {
        string indirizzo = null;
        try
        {
            // A unique GUID folder per warm-up, so a concurrent run cannot collide and the whole
            // folder can be deleted afterwards.
            indirizzo = Path.Combine(Path.GetTempPath(), "D&P_project", "riscaldamento_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(indirizzo);
            string eml = Path.Combine(indirizzo, "r.eml");
            File.WriteAllText(eml,
                "From: a@esempio.it\r\nTo: b@esempio.it\r\nSubject: .\r\nDate: Mon, 01 Jan 2024 10:00:00 +0000\r\n" +
                "Content-Type: text/html; charset=utf-8\r\n\r\n<html><body><p>.</p></body></html>\r\n");
            Convertitore.Converti(eml, Path.Combine(indirizzo, "r.pdf"), null);
        }
        catch { }
        finally { try { if (indirizzo != null) Directory.Delete(indirizzo, true); } catch { } }
    }

    // Lascia passare solo data:, about: e i file della cartella consentita; tutto il resto viene interrotto.
    private static async Task RotteConsentite(IRoute rotta)
    {
        string indirizzo = rotta.Request.Url;
        // Read once into a local so the whole check runs against the same folder even if a print
        // ends and clears the field meanwhile.
        string cartellaConsentita = _cartellaConsentita;
        if (indirizzo.StartsWith("data:", StringComparison.OrdinalIgnoreCase) ||
            indirizzo.StartsWith("about:", StringComparison.OrdinalIgnoreCase) ||
            (indirizzo.StartsWith("file:", StringComparison.OrdinalIgnoreCase) && DentroLaCartella(indirizzo, cartellaConsentita)))
            await rotta.ContinueAsync();
        else
            await rotta.AbortAsync();
    }

    private static bool DentroLaCartella(string indirizzo, string cartellaConsentita)
    {
        // An empty folder between prints makes every file: request fail, including late loads from
        // the previous message.
        if (string.IsNullOrEmpty(cartellaConsentita)) return false;
        try
        {
            Uri uri = new Uri(indirizzo);
            // The folder carries a trailing separator, so a sibling folder whose name merely
            // starts with the same text does not pass; GetFullPath collapses ".." segments before
            // the comparison.
            return uri.IsFile && Path.GetFullPath(uri.LocalPath).StartsWith(cartellaConsentita, StringComparison.OrdinalIgnoreCase);
        }
        catch
        {
            return false;
        }
    }

    // --- Traduzione delle etichette di Outlook ---

    // Etichette inglesi delle intestazioni e la loro traduzione nella lingua corrente.
    private static Dictionary<string, string> EtichetteIntestazione() => new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
    {
        ["From"] = Testi.Dai("pdf_da"),
        ["Sent on"] = Testi.Dai("pdf_inviato"),
        ["To"] = Testi.Dai("pdf_a"),
        ["CC"] = Testi.Dai("pdf_cc"),
        ["BCC"] = Testi.Dai("pdf_ccn"),
        ["Subject"] = Testi.Dai("pdf_oggetto"),
        ["Attachments"] = Testi.Dai("pdf_allegati"),
        ["Urgent"] = Testi.Dai("pdf_priorita"),
        ["Categories"] = Testi.Dai("pdf_categorie"),
        ["Follow up"] = Testi.Dai("pdf_completamento"),
        ["Follow up status"] = Testi.Dai("pdf_stato_completamento"),
        ["Signed by"] = Testi.Dai("pdf_firmato_da")
    };

    private static Dictionary<string, string> ValoriPriorita() => new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
    {
        ["High"] = Testi.Dai("pdf_alta"),
        ["Low"] = Testi.Dai("pdf_bassa"),
        ["Normal"] = Testi.Dai("pdf_normale")
    };

    // Nella tabella iniettata da MsgReader la prima <td> di ogni riga e' l'etichetta e la seconda ha la classe
    // MsgReaderHeaderRowText. Un'etichetta presente nel dizionario viene tradotta; le altre restano come sono.
    private static string TraduciIntestazioneMsgReader(string bodyHtml)
    {
        Dictionary<string, string> etichette = EtichetteIntestazione();
        Dictionary<string, string> priorita = ValoriPriorita();

        // Group 2 is the label without its colon and surrounding spaces; unknown labels are
        // returned unchanged through m.Value.
        bodyHtml = Regex.Replace(bodyHtml,
            "(<td[^>]*>)\\s*([^<>]+?)\\s*:\\s*(</td>\\s*<td[^>]*class=\"MsgReaderHeaderRowText\"[^>]*>)",
            m => etichette.TryGetValue(m.Groups[2].Value, out string tradotta) ? m.Groups[1].Value + tradotta + ":" + m.Groups[3].Value : m.Value,
            RegexOptions.IgnoreCase);

        // Solo se preceduto dall'etichetta appena tradotta siamo certi che quel valore sia una priorita'
        bodyHtml = Regex.Replace(bodyHtml,
            "(>" + Regex.Escape(Testi.Dai("pdf_priorita")) + ":\\s*</td>\\s*<td[^>]*class=\"MsgReaderHeaderRowText\"[^>]*>\\s*)([A-Za-z]+)",
            m => priorita.TryGetValue(m.Groups[2].Value, out string tradotto) ? m.Groups[1].Value + tradotto : m.Value,
            RegexOptions.IgnoreCase);

        return bodyHtml;
    }

    // Intestazioni in chiaro dei messaggi citati nel corpo (Fwd:/Re: veri del mittente, non prodotti da noi)
    private static string TraduciIntestazioniCitate(string bodyHtml)
    {
        List<(string Vecchio, string Nuovo)> regole = new List<(string, string)>
        {
            ("\\bfrom\\s*:\\s*", Testi.Dai("pdf_da") + ": "),
            ("\\bto\\s*:\\s*", Testi.Dai("pdf_a") + ": "),
            ("\\bsubject\\s*:\\s*", Testi.Dai("pdf_oggetto") + ": "),
            ("\\bsent\\s+(on|am)\\s*:\\s*", Testi.Dai("pdf_inviato") + ": "),
            ("\\bcc\\s*:\\s*", Testi.Dai("pdf_cc") + ": "),
        };

        // L'etichetta della data si traduce solo in italiano.
        if (Testi.Corrente == "it")
            regole.Add(("\\bdate\\s*:\\s*", "Data: "));

        // Mai dentro i tag o i loro attributi: si tocca solo il testo
        return Regex.Replace(bodyHtml, "<[^>]*>|[^<]+", pezzo =>
        {
            if (pezzo.Value.StartsWith('<')) return pezzo.Value;
            string valore = pezzo.Value;
            foreach (var regola in regole)
                valore = Regex.Replace(valore, regola.Vecchio, _ => regola.Nuovo, RegexOptions.IgnoreCase);
            return valore;
        });
    }

    /// Questa funzione crea la pagina HTML completa: riga dell'account, intestazione e corpo del messaggio.
    private static string ComponiPaginaHtml(EmailModel mail)
    {
        string corpo = "";
        if (File.Exists(mail.HtmlFilePath))
            corpo = File.ReadAllText(mail.HtmlFilePath);

        // Un intero documento HTML incluso in un altro e' non valido: se ne estrae solo il contenuto del <body>.
        if (corpo.Contains("<body", StringComparison.OrdinalIgnoreCase))
        {
            // Greedy and Singleline: takes everything between the first <body> and the last
            // </body>; with no closing tag the whole text is kept.
            Match body = Regex.Match(corpo, "<body[^>]*>(.*)</body>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (body.Success) corpo = body.Groups[1].Value;
        }

        // Prima le intestazioni iniettate da MsgReader (riconoscibili dalla classe MsgReaderHeaderRowText sulle
        // celle valore), poi quelle in chiaro dei messaggi citati sotto.
        corpo = TraduciIntestazioneMsgReader(corpo);
        corpo = TraduciIntestazioniCitate(corpo);

        string intestazione = ComponiIntestazione(mail);

        return $@"<!DOCTYPE html>
<html>
<head>
    <meta charset='utf-8'>
    <style>
        /* Il font/dimensione di default qui sotto valgono solo dove l'email originale non
           specifica già i propri (Calibri/Aptos e simili, con la loro dimensione): prima
           veniva tutto forzato a Calibri 14px con !important su ogni elemento, appiattendo
           firme e testo citato e rendendo il PDF diverso da una vera stampa Outlook/Word,
           che invece rispetta gli stili con cui l'email è stata scritta. */
        * {{ margin: 0; padding: 0; }}
        body {{ font-family: Aptos, Calibri, Arial, sans-serif; font-size: 14.7px; line-height: 1.15; }}
        .email-header {{ padding: 0; margin-bottom: 8px; font-family: Aptos, Calibri, Arial, sans-serif; }}
        .header-row {{ display: flex; margin: 0; padding: 0; line-height: 1.2; margin-bottom: 0px; }}
        .header-label {{ font-weight: bold; min-width: 70px; color: #333; }}
        .header-value {{ flex: 1; color: #555; word-break: break-all; }}
        /* line-height: normal (e non un valore fisso come 1.2) perché è quello che usa
           Word/Outlook: l'altezza riga viene ricalcolata sulle metriche del font di OGNI
           riga. Con un valore fisso ereditato, le righe piccole della firma aziendale (8pt)
           si ritrovavano l'interlinea calcolata sul font del corpo, lasciando spazi bianchi
           tra una riga e l'altra che nella stampa Microsoft non ci sono. */
        .email-body {{ padding-top: 5px; line-height: normal; }}
        /* Niente margine sintetico sui <p>: l'HTML di Word/Outlook definisce già
           p.MsoNormal con margine zero e usa paragrafi vuoti (&nbsp;) come vero e proprio
           a capo quando vuole una riga bianca. Aggiungere qui un margine fisso raddoppiava
           quelle righe bianche e ne creava di nuove dove l'originale non ne aveva. */
        .email-body p {{ margin: 0; }}
        .email-body pre {{ font-family: inherit; line-height: normal; margin: 0; }}

        /* Le immagini incollate nelle mail portano spesso una larghezza pensata per lo
           schermo, non per un foglio: una tabella catturata puo' arrivare a 14 pollici
           contro i ~7,3 utili di una A4 con questi margini, e uscirebbe tagliata a destra.
           max-width la riporta dentro la pagina; height:auto ne conserva le proporzioni,
           altrimenti l'altezza dichiarata resterebbe quella e l'immagine si schiaccerebbe.
           Servono entrambe con !important perche' misure del genere arrivano come stile
           in linea sul tag, che altrimenti avrebbe la precedenza.
           Le immagini che gia' ci stanno non vengono toccate: max-width interviene solo
           su chi eccede. */
        .email-body img {{ max-width: 100% !important; height: auto !important; }}
        /* Nessun colore forzato sui link: l'HTML di Outlook/Word porta già il proprio
           (qui il colore è su uno <span> dentro l'<a>). Forzando text-decoration:none e un
           azzurro fisso si perdevano sia la sottolineatura sia i colori originali.

           La sottolineatura viene però disegnata dall'elemento che la dichiara e usa il
           colore di QUELL'elemento: restando sull'<a> (blu predefinito) mentre il testo è
           dentro uno <span> colorato, si vedevano due colori diversi. La spostiamo quindi
           sugli elementi interni, che portano il colore giusto. I link senza figli non sono
           toccati: per loro resta la sottolineatura predefinita, già del colore del testo. */
        .email-body a:has(*) {{ text-decoration: none; }}
        .email-body a * {{ text-decoration: underline; }}

        /* Riga in alto con l'utente Windows che ha generato il PDF e riga nera sotto,
           come fa Stampa in PDF di Outlook con l'account di posta usato per stampare. */
        .print-account {{
            font-weight: bold;
            font-size: 16px;
            padding-bottom: 5px;
            border-bottom: 4px solid #000;
            margin-bottom: 12px;
        }}

        /* MsgReader.Reader inserisce in automatico, in cima al corpo del messaggio più
           recente, una tabella con l'intestazione stile Outlook (Da/Inviato/A/Oggetto),
           riconoscibile dalla classe MsgReaderHeaderRowText sulle celle valore. Questa
           tabella arriva con uno stile inline proprio (Times New Roman 12pt, righe alte
           18px fisse) diverso sia dal resto del corpo sia dalle intestazioni Da/Inviato
           dei messaggi precedenti nella conversazione (quelle sono testo scritto per davvero
           dal mittente, non generato da noi, e vanno lasciate come sono). Qui normalizziamo
           solo questa tabella iniettata, per farla combaciare con il resto invece di spiccare
           con un font diverso e righe troppo spaziate. Le regole sull'intestazione originale
           dell'email restano intoccate, come sopra per .email-body e .email-body p.
           :has() richiede Chromium/Edge recenti: Playwright 1.56 li garantisce entrambi. */
        .email-body table:has(td.MsgReaderHeaderRowText) {{
            font-family: Aptos, Calibri, Arial, sans-serif !important;
            font-size: 14.7px !important;
            border-collapse: collapse;
            margin-bottom: 10px;
        }}
        .email-body table:has(td.MsgReaderHeaderRowText) tr {{ height: auto !important; }}
        .email-body table:has(td.MsgReaderHeaderRowText) td {{ padding: 0 6px 2px 0 !important; vertical-align: top; }}
        /* Colonna delle etichette allargata: Outlook allinea i valori a un tab stop fisso,
           non subito dopo l'etichetta più lunga come farebbe una tabella HTML normale. */
        .email-body table:has(td.MsgReaderHeaderRowText) td:first-child {{ min-width: 120px; }}
        .email-body table:has(td.MsgReaderHeaderRowText) tr:last-child {{ display: none; }}
        /* Il <br> che MsgReader mette subito dopo la tabella viene tolto: lo spazio verso
           il corpo lo dà ora il margin-bottom della tabella qui sopra, altrimenti si sommano
           entrambi e il distacco dal corpo del messaggio diventa eccessivo. */
        .email-body table:has(td.MsgReaderHeaderRowText) + br {{ display: none; }}
    </style>
</head>
<body>
    <div class='print-account'>{WebUtility.HtmlEncode(EmailReader.PrimoNomeUtile(EmailReader.ReadAccountName(mail.SourceFilePath), Environment.UserName))}</div>
    <div class='email-header'>
        {intestazione}
    </div>
    <div class='email-body'>
        {corpo}
    </div>
</body>
</html>";
    }

    private static string ComponiIntestazione(EmailModel mail)
    {
        List<string> righe = new List<string>();

        if (!string.IsNullOrWhiteSpace(mail.From))
            righe.Add("<div class='header-row'><div class='header-label'>" + Testi.Dai("pdf_da") + ":</div><div class='header-value'>" + WebUtility.HtmlEncode(mail.From) + "</div></div>");
        if (!string.IsNullOrWhiteSpace(mail.To))
            righe.Add("<div class='header-row'><div class='header-label'>" + Testi.Dai("pdf_a") + ":</div><div class='header-value'>" + WebUtility.HtmlEncode(mail.To) + "</div></div>");
        if (!string.IsNullOrWhiteSpace(mail.Cc))
            righe.Add("<div class='header-row'><div class='header-label'>" + Testi.Dai("pdf_cc") + ":</div><div class='header-value'>" + WebUtility.HtmlEncode(mail.Cc) + "</div></div>");
        if (!string.IsNullOrWhiteSpace(mail.Subject))
            righe.Add("<div class='header-row'><div class='header-label'>" + Testi.Dai("pdf_oggetto") + ":</div><div class='header-value'>" + WebUtility.HtmlEncode(mail.Subject) + "</div></div>");

        // Empty when no field is set, leaving the header div empty.
        return string.Join("", righe);
    }
}
