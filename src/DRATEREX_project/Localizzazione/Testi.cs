/*
 * Keeps one process-wide current language and turns Italian text keys into interface strings taken
 * from a static table, where each row holds one translation per language in the same order as
 * Codici. Imposta changes the language, but only to a code listed in Codici. Dai finds the row for
 * a key and picks the entry at the position of the current code in Codici. Its overload then
 * passes that text to string.Format to fill placeholders such as {0}. DaDestraASinistra and
 * Carattere read the same state as Dai, so text, reading direction and font all change together
 * after a call to Imposta and should be read again afterwards. Nomi is keyed by the same codes for
 * a language menu, and Tutte gives read access to the table for coverage checks.
 */
namespace DRATEREX_project.Localizzazione;

/// <summary>
/// Traduzioni dell'interfaccia nelle lingue gestite dal progetto.
///
/// Le chiavi sono in italiano; il testo si ottiene con <c>Testi.Dai(chiave)</c>.
/// </summary>
public static class Testi
{
    /// <summary>Codici delle lingue disponibili, nell'ordine usato dalle tabelle.</summary>
    public static readonly string[] Codici = { "en", "it", "es", "fr", "zh", "hi", "ar" };

    /// <summary>Nomi delle lingue, nella lingua stessa, per il menu di scelta.</summary>
    public static readonly Dictionary<string, string> Nomi = new()
    {
        ["en"] = "English",
        ["it"] = "Italiano",
        ["es"] = "Español",
        ["fr"] = "Français",
        ["zh"] = "中文",
        ["hi"] = "हिन्दी",
        ["ar"] = "العربية",
    };

    /// <summary>
    /// Single shared state behind Corrente, DaDestraASinistra, Carattere and Dai, and only Imposta
    /// reassigns it. Its starting value "en" is element 0 of Codici, so before any call to Imposta,
    /// Dai returns the first entry of each row, which is the English one. For example, Dai("esci")
    /// returns "Quit". The value is static, so one choice applies to every window and every caller
    /// in the process at once. Any code assigned here must also appear in Codici, because Dai finds
    /// the column by searching Codici for this value and falls back to column 0 when it is not
    /// found.
    /// </summary>
    private static string _corrente = "en";

    /// <summary>Codice della lingua in uso.</summary>
    public static string Corrente => _corrente;

    /// <summary>True quando la lingua va letta da destra verso sinistra.</summary>
    public static bool DaDestraASinistra => _corrente == "ar";

    /// <summary>
    /// Carattere da usare al posto di Segoe UI per le lingue che il font della
    /// famiglia Segoe non copre: senza di questo cinese e hindi comparirebbero
    /// come caselle vuote. Le altre lingue usano Segoe UI.
    /// </summary>
    public static string Carattere => _corrente switch
    {
        "zh" => "Microsoft YaHei UI",
        "hi" => "Nirmala UI",
        _ => "Segoe UI",
    };

    /// <summary>
    /// Sceglie la lingua. Un codice non riconosciuto viene ignorato, cosi'
    /// la lingua corrente resta valida.
    /// </summary>
    public static void Imposta(string? codice)
    {
        // A null, empty or whitespace-only argument leaves the current language unchanged and
        // returns at once. This means a missing or blank stored preference simply keeps the
        // language already in use, "en" when nothing has been set yet. No exception is thrown for
        // these inputs. The check also makes codice non-null for the rest of the method, so the
        // assignment below never stores null into _corrente. Without it, a null value would reach
        // Array.IndexOf and then, by the reasoning below, would still be rejected there, so this
        // line mainly handles the blank cases early.
        if (string.IsNullOrWhiteSpace(codice)) return;
        // Array.IndexOf compares strings with their default equality, which is exact and
        // case-sensitive. So "it" is accepted, but "IT", " it" or a regional form such as "it-IT"
        // are not found and are ignored just like an unknown code. Callers therefore have to pass
        // exactly one of the seven short codes in Codici. Because of this check and the one above,
        // _corrente can only ever hold a value present in Codici, so Dai can always find a column
        // for it in normal use, and the same set of codes is understood by Nomi.
        if (Array.IndexOf(Codici, codice) < 0) return;
        // Reached only for a non-blank code found in Codici. The new value takes effect on the
        // very next call to Dai, Carattere or DaDestraASinistra. Text that was already read and
        // placed in controls does not change by itself, so the interface has to read its strings
        // again to show the new language. For example, after Imposta("ar"), DaDestraASinistra
        // becomes true and Carattere returns "Segoe UI". After Imposta("zh"), Carattere returns
        // "Microsoft YaHei UI" and Dai("lingua") returns "语言".
        _corrente = codice;
    }

    /// <summary>
    /// Testo nella lingua corrente. Una chiave assente non interrompe
    /// l'esecuzione: viene restituita la chiave stessa, cosi' la traduzione
    /// mancante si nota alla prima prova.
    /// </summary>
    public static string Dai(string chiave)
    {
        // The key lookup is exact and case-sensitive, the default for a string-keyed Dictionary.
        // So "Conversione" does not match the row "conversione", and a key with a trailing space
        // misses as well. A null key is not a miss: Dictionary.TryGetValue throws
        // ArgumentNullException for it, so callers must always pass a real string. When a key is
        // found, versioni is the array for that row, ordered en, it, es, fr, zh, hi, ar, with
        // seven entries in every row of the table below.
        if (!Tabella.TryGetValue(chiave, out var versioni))
        {
            // For a missing key, the key itself is shown in place of a translation. For example,
            // Dai("chiave_nuova") returns "chiave_nuova" in every language. The formatting
            // overload still passes this returned key to string.Format. A key without braces comes
            // back unchanged, whatever values are supplied. Because no exception is raised here, a
            // key added in the interface but not yet added to Tabella shows up on screen as its
            // raw Italian identifier, which is what the summary above relies on to make it
            // noticeable.
            return chiave;
        }

        // The column is the position of the current code in Codici, so the order of Codici and the
        // order inside every row must stay the same. For example, with "it" the index is 1 and
        // "conversione" gives "Conversione". With "hi" it is 5 and gives "रूपांतरण". With "ar" it
        // is 6 and gives "التحويل". Adding a language therefore means appending its code to Codici
        // and adding a translation at that same position in every row, plus an entry in Nomi.
        // Inserting a code in the middle of Codici would shift every later language onto the wrong
        // column.
        var indice = Array.IndexOf(Codici, _corrente);
        // Guards the array access. A position outside the row falls back to column 0, the English
        // text, instead of throwing IndexOutOfRangeException. A negative index can only happen if
        // _corrente is not found in Codici. An index past the end happens when a row has fewer
        // entries than the current position. For example, a row holding only the English and
        // Italian entries would give English for "es" (index 2, length 2). All rows shown here
        // have seven entries, so each current language up to "ar" (index 6) reads its own column.
        if (indice < 0 || indice >= versioni.Length) indice = 0;
        // Returns the translation exactly as stored, including any embedded line breaks written as
        // \n and any placeholders. For example, with "fr", Dai("stato") returns "État : {0}", and
        // the overload then fills it: Dai("stato", "prêt") gives "État : prêt". Placeholders such
        // as {0} and {1} are kept as they are at this step. They are only replaced by
        // string.Format in the overload, so a caller of this single-argument form with a
        // placeholder key like "stato_in_corso" receives the braces in the text.
        return versioni[indice];
    }

    /// <summary>Come Dai, con sostituzione dei segnaposto {0}, {1}...</summary>
    public static string Dai(string chiave, params object[] valori)
        => string.Format(Dai(chiave), valori);

    /// <summary>Le chiavi e le traduzioni, per chi vuole controllarne la copertura.</summary>
    public static IReadOnlyDictionary<string, string[]> Tutte => Tabella;

    // ordine dei valori: en, it, es, fr, zh, hi, ar
    private static readonly Dictionary<string, string[]> Tabella = new()
    {
        #region Opzioni della finestra principale
        ["conversione"] = new[] { "Conversion", "Conversione", "Conversión", "Conversion", "转换", "रूपांतरण", "التحويل" },
        ["abilita_conversione_pdf"] = new[] { "Enable PDF conversion", "Abilita conversione PDF", "Activar la conversión a PDF", "Activer la conversion PDF", "启用 PDF 转换", "PDF रूपांतरण सक्षम करें", "تفعيل التحويل إلى PDF" },
        ["inserisci_allegati_mail"] = new[] { "Include mail attachments", "Inserisci allegati mail", "Incluir los adjuntos del correo", "Inclure les pièces jointes", "附加邮件附件", "मेल अटैचमेंट शामिल करें", "تضمين مرفقات البريد" },
        ["formati_supportati"] = new[] { "Supported formats", "Formati supportati", "Formatos admitidos", "Formats pris en charge", "支持的格式", "समर्थित प्रारूप", "الصيغ المدعومة" },
        ["formato_email"] = new[] { "E-mail", "Email", "Correo", "E-mail", "邮件", "ईमेल", "البريد" },
        ["formato_testo"] = new[] { "Text", "Testo", "Texto", "Texte", "文本", "पाठ", "نص" },
        ["formato_immagini"] = new[] { "Images", "Immagini", "Imágenes", "Images", "图片", "छवियाँ", "صور" },
        ["ridenominazione"] = new[] { "Renaming", "Ridenominazione", "Cambio de nombre", "Renommage", "重命名", "नाम बदलना", "إعادة التسمية" },
        ["abilita_ridenominazione"] = new[] { "Enable renaming", "Abilita ridenominazione", "Activar el cambio de nombre", "Activer le renommage", "启用重命名", "नाम बदलना सक्षम करें", "تفعيل إعادة التسمية" },
        ["regole_di_ridenominazione"] = new[] { "Renaming rules", "Regole di ridenominazione", "Reglas de cambio de nombre", "Règles de renommage", "重命名规则", "नाम बदलने के नियम", "قواعد إعادة التسمية" },
        ["rinomina_con_data_odierna"] = new[] { "Rename with today's date (default)", "Rinomina con data odierna (predefinito)", "Cambiar el nombre con la fecha de hoy (predeterminado)", "Renommer avec la date du jour (par défaut)", "用当天日期重命名（默认）", "आज की तारीख से नाम बदलें (डिफ़ॉल्ट)", "إعادة التسمية بتاريخ اليوم (افتراضي)" },
        ["usa_data_da_email"] = new[] { "Use the date from the e-mail (if available)", "Usa data da email (se applicabile)", "Usar la fecha del correo (si procede)", "Utiliser la date de l'e-mail (si disponible)", "使用邮件中的日期（如适用）", "ईमेल की तारीख का उपयोग करें (यदि लागू हो)", "استخدام تاريخ البريد (إن وُجد)" },
        ["usa_data_personalizzata"] = new[] { "Use a custom date", "Usa data personalizzata", "Usar una fecha personalizada", "Utiliser une date personnalisée", "使用自定义日期", "कस्टम तारीख का उपयोग करें", "استخدام تاريخ مخصص" },
        ["usa_modello_personalizzato"] = new[] { "Use a custom template", "Usa modello personalizzato", "Usar una plantilla personalizada", "Utiliser un modèle personnalisé", "使用自定义模板", "कस्टम टेम्पलेट का उपयोग करें", "استخدام قالب مخصص" },
        ["gestisci_modelli"] = new[] { "Manage templates", "Gestisci modelli", "Gestionar plantillas", "Gérer les modèles", "管理模板", "टेम्पलेट प्रबंधित करें", "إدارة القوالب" },
        ["esempio_nome_con"] = new[] { "Name preview ({0}):", "Esempio nome ({0}):", "Ejemplo de nombre ({0}):", "Aperçu du nom ({0}) :", "名称示例（{0}）：", "नाम का उदाहरण ({0}):", "مثال الاسم ({0}):" },
        ["modello_in_uso"] = new[] { "template in use", "modello in uso", "plantilla en uso", "modèle utilisé", "使用中的模板", "उपयोग में टेम्पलेट", "القالب المستخدم" },
        ["nessun_modello_in_uso"] = new[] { "no template in use", "nessun modello in uso", "ninguna plantilla en uso", "aucun modèle utilisé", "未使用模板", "कोई टेम्पलेट उपयोग में नहीं", "لا يوجد قالب مستخدم" },
        ["senza_ridenominazione"] = new[] { "without renaming", "senza ridenominazione", "sin cambio de nombre", "sans renommage", "不重命名", "बिना नाम बदले", "بدون إعادة تسمية" },
        ["data_odierna"] = new[] { "today's date", "data odierna", "fecha de hoy", "date du jour", "当天日期", "आज की तारीख", "تاريخ اليوم" },
        ["data_da_email"] = new[] { "date from the e-mail", "data da email", "fecha del correo", "date de l'e-mail", "邮件日期", "ईमेल की तारीख", "تاريخ البريد" },
        ["data_personalizzata"] = new[] { "custom date", "data personalizzata", "fecha personalizada", "date personnalisée", "自定义日期", "कस्टम तारीख", "تاريخ مخصص" },
        ["nome_esempio"] = new[] { "Invoice", "Fattura", "Factura", "Facture", "发票", "चालान", "فاتورة" },
        ["modalita_avanzata"] = new[] { "Advanced mode (Drop Zone window)", "Modalità Avanzata (Finestra Drop Zone)", "Modo avanzado (ventana Drop Zone)", "Mode avancé (fenêtre Drop Zone)", "高级模式（Drop Zone 窗口）", "उन्नत मोड (Drop Zone विंडो)", "الوضع المتقدم (نافذة Drop Zone)" },
        ["abilita_drop_zone"] = new[] { "Enable the Drop Zone window", "Abilita finestra Drop Zone", "Activar la ventana Drop Zone", "Activer la fenêtre Drop Zone", "启用 Drop Zone 窗口", "Drop Zone विंडो सक्षम करें", "تفعيل نافذة Drop Zone" },
        ["cartella_di_salvataggio"] = new[] { "Save folder:", "Cartella di salvataggio:", "Carpeta de guardado:", "Dossier d'enregistrement :", "保存文件夹：", "सहेजने का फ़ोल्डर:", "مجلد الحفظ:" },
        ["sfoglia"] = new[] { "Browse...", "Sfoglia...", "Examinar...", "Parcourir...", "浏览...", "ब्राउज़ करें...", "استعراض..." },
        ["spiegazione_drop_zone"] = new[] { "Turning this on opens a dedicated window\nfor converting e-mails dragged from Outlook\nand supported files, turning them into PDF.", "Abilitando questa funzionalità, verrà aperta una finestra\ndedicata per convertire le e-mail trascinate\nda Outlook e i file supportati, convertendoli in pdf.", "Al activarla se abre una ventana dedicada\npara convertir los correos arrastrados desde Outlook\ny los archivos admitidos, pasándolos a PDF.", "Une fois activée, une fenêtre dédiée s'ouvre\npour convertir les e-mails glissés depuis Outlook\net les fichiers pris en charge, en PDF.", "启用后会打开一个专用窗口，\n用于把从 Outlook 拖入的邮件\n和受支持的文件转换成 PDF。", "इसे चालू करने पर एक अलग विंडो खुलती है,\nजो Outlook से खींचे गए ईमेल और समर्थित\nफ़ाइलों को PDF में बदलती है।", "عند تفعيلها تُفتح نافذة مخصصة\nلتحويل رسائل البريد المسحوبة من Outlook\nوالملفات المدعومة إلى PDF." },
        ["dove_salvare_drop_zone"] = new[] { "Where to save the files processed by the Drop Zone", "Dove salvare i file elaborati dalla Drop Zone", "Dónde guardar los archivos procesados por la Drop Zone", "Où enregistrer les fichiers traités par la Drop Zone", "Drop Zone 处理后的文件保存位置", "Drop Zone द्वारा संसाधित फ़ाइलें कहाँ सहेजें", "أين تُحفظ الملفات التي تعالجها Drop Zone" },
        #endregion
        #region Menu contestuale della tray
        ["lingua"] = new[] { "Language", "Lingua", "Idioma", "Langue", "语言", "भाषा", "اللغة" },
        #endregion
        #region Gestione dei modelli di ridenominazione
        ["titolo_gestore_modelli"] = new[] { "Renaming template manager", "Gestore Modelli di Ridenominazione", "Gestor de plantillas de cambio de nombre", "Gestionnaire de modèles de renommage", "重命名模板管理器", "नाम बदलने के टेम्पलेट प्रबंधक", "مدير قوالب إعادة التسمية" },
        ["aggiungi_regola"] = new[] { "Add rule", "Aggiungi regola", "Añadir regla", "Ajouter une règle", "添加规则", "नियम जोड़ें", "إضافة قاعدة" },
        ["rimuovi_regola"] = new[] { "Remove rule", "Rimuovi regola", "Quitar regla", "Supprimer la règle", "删除规则", "नियम हटाएँ", "إزالة القاعدة" },
        ["importa"] = new[] { "Import", "Importa", "Importar", "Importer", "导入", "आयात करें", "استيراد" },
        ["esporta"] = new[] { "Export", "Esporta", "Exportar", "Exporter", "导出", "निर्यात करें", "تصدير" },
        ["prefisso"] = new[] { "Prefix", "Prefisso", "Prefijo", "Préfixe", "前缀", "उपसर्ग", "بادئة" },
        ["esempio"] = new[] { "Example", "Esempio", "Ejemplo", "Exemple", "示例", "उदाहरण", "مثال" },
        ["suffisso"] = new[] { "Suffix", "Suffisso", "Sufijo", "Suffixe", "后缀", "प्रत्यय", "لاحقة" },
        ["anteprima_tempo_reale"] = new[] { "Live preview", "Anteprima in tempo reale", "Vista previa en tiempo real", "Aperçu en temps réel", "实时预览", "लाइव पूर्वावलोकन", "معاينة مباشرة" },
        ["nessun_modello"] = new[] { "No templates. Use “Add rule” to create one.", "Nessun modello. Usa “Aggiungi regola” per crearne uno.", "No hay plantillas. Usa «Añadir regla» para crear una.", "Aucun modèle. Utilisez « Ajouter une règle » pour en créer un.", "没有模板。用“添加规则”创建一个。", "कोई टेम्पलेट नहीं। एक बनाने के लिए “नियम जोड़ें” का उपयोग करें।", "لا توجد قوالب. استخدم «إضافة قاعدة» لإنشاء واحد." },
        ["importa_modelli"] = new[] { "Import renaming templates", "Importa modelli di ridenominazione", "Importar plantillas de cambio de nombre", "Importer des modèles de renommage", "导入重命名模板", "नाम बदलने के टेम्पलेट आयात करें", "استيراد قوالب إعادة التسمية" },
        ["esporta_modelli"] = new[] { "Export renaming templates", "Esporta modelli di ridenominazione", "Exportar plantillas de cambio de nombre", "Exporter des modèles de renommage", "导出重命名模板", "नाम बदलने के टेम्पलेट निर्यात करें", "تصدير قوالب إعادة التسمية" },
        ["filtro_file_json"] = new[] { "JSON files (*.json)|*.json|All files (*.*)|*.*", "File JSON (*.json)|*.json|Tutti i file (*.*)|*.*", "Archivos JSON (*.json)|*.json|Todos los archivos (*.*)|*.*", "Fichiers JSON (*.json)|*.json|Tous les fichiers (*.*)|*.*", "JSON 文件 (*.json)|*.json|所有文件 (*.*)|*.*", "JSON फ़ाइलें (*.json)|*.json|सभी फ़ाइलें (*.*)|*.*", "ملفات JSON (*.json)|*.json|كل الملفات (*.*)|*.*" },
        ["importazione_non_riuscita"] = new[] { "Import failed", "Importazione non riuscita", "Error al importar", "Échec de l'importation", "导入失败", "आयात विफल", "فشل الاستيراد" },
        ["esportazione_non_riuscita"] = new[] { "Export failed", "Esportazione non riuscita", "Error al exportar", "Échec de l'exportation", "导出失败", "निर्यात विफल", "فشل التصدير" },
        ["file_non_leggibile"] = new[] { "The file could not be read.", "Non e' stato possibile leggere il file.", "No se ha podido leer el archivo.", "Impossible de lire le fichier.", "无法读取该文件。", "फ़ाइल पढ़ी नहीं जा सकी।", "تعذّرت قراءة الملف." },
        ["file_non_scrivibile"] = new[] { "The file could not be written.", "Non e' stato possibile scrivere il file.", "No se ha podido escribir el archivo.", "Impossible d'écrire le fichier.", "无法写入该文件。", "फ़ाइल लिखी नहीं जा सकी।", "تعذّرت كتابة الملف." },
        ["file_senza_modelli"] = new[] { "The chosen file contains no renaming templates.", "Il file scelto non contiene modelli di ridenominazione.", "El archivo elegido no contiene plantillas de cambio de nombre.", "Le fichier choisi ne contient aucun modèle de renommage.", "所选文件不包含重命名模板。", "चुनी गई फ़ाइल में नाम बदलने के टेम्पलेट नहीं हैं।", "الملف المختار لا يحتوي على قوالب إعادة تسمية." },
        #endregion
        #region Stato della Drop Zone e interfaccia della finestra
        ["apri_impostazioni"] = new[] { "Open settings", "Apri impostazioni", "Abrir la configuración", "Ouvrir les paramètres", "打开设置", "सेटिंग्स खोलें", "فتح الإعدادات" },
        ["disabilita_conversione_pdf"] = new[] { "Disable PDF conversion", "Disabilita conversione PDF", "Desactivar la conversión a PDF", "Désactiver la conversion PDF", "停用 PDF 转换", "PDF रूपांतरण अक्षम करें", "تعطيل التحويل إلى PDF" },
        ["disabilita_ridenominazione"] = new[] { "Disable renaming", "Disabilita ridenominazione", "Desactivar el cambio de nombre", "Désactiver le renommage", "停用重命名", "नाम बदलना अक्षम करें", "تعطيل إعادة التسمية" },
        ["abilita_modello"] = new[] { "Enable template", "Abilita modello", "Activar la plantilla", "Activer le modèle", "启用模板", "टेम्पलेट सक्षम करें", "تفعيل القالب" },
        ["disabilita_modello"] = new[] { "Disable template", "Disabilita modello", "Desactivar la plantilla", "Désactiver le modèle", "停用模板", "टेम्पलेट अक्षम करें", "تعطيل القالب" },
        ["passa_tema_scuro"] = new[] { "Switch to dark theme", "Passa a tema scuro", "Cambiar al tema oscuro", "Passer au thème sombre", "切换到深色主题", "डार्क थीम पर जाएँ", "التبديل إلى المظهر الداكن" },
        ["passa_tema_chiaro"] = new[] { "Switch to light theme", "Passa a tema chiaro", "Cambiar al tema claro", "Passer au thème clair", "切换到浅色主题", "लाइट थीम पर जाएँ", "التبديل إلى المظهر الفاتح" },
        ["esci"] = new[] { "Quit", "Esci", "Salir", "Quitter", "退出", "बाहर निकलें", "إنهاء" },
        ["rilascia_qui"] = new[] { "DROP E-MAILS AND FILES HERE", "RILASCIA E-MAIL E FILE QUI", "SUELTA AQUÍ CORREOS Y ARCHIVOS", "DÉPOSEZ ICI E-MAILS ET FICHIERS", "将邮件和文件拖放到此处", "ईमेल और फ़ाइलें यहाँ छोड़ें", "أفلِت البريد والملفات هنا" },
        ["spiegazione_temporanea"] = new[] { "Data is held in memory only,\nfor Outlook items that are not real files.", "Elaborazione temporanea dei dati in memoria\nper file Outlook e non fisici.", "Procesamiento temporal de los datos en memoria\npara elementos de Outlook que no son archivos.", "Traitement temporaire des données en mémoire\npour les éléments Outlook sans fichier réel.", "数据仅在内存中临时处理，\n适用于没有实体文件的 Outlook 项目。", "डेटा केवल मेमोरी में अस्थायी रूप से संसाधित होता है,\nउन Outlook आइटम के लिए जो वास्तविक फ़ाइलें नहीं हैं।", "معالجة مؤقتة للبيانات في الذاكرة\nلعناصر Outlook التي ليست ملفات فعلية." },
        ["stato_pronto"] = new[] { "Ready for temporary processing...", "Pronto per l'elaborazione temporanea...", "Listo para el procesamiento temporal...", "Prêt pour le traitement temporaire...", "已准备好临时处理...", "अस्थायी प्रसंस्करण के लिए तैयार...", "جاهز للمعالجة المؤقتة..." },
        ["stato"] = new[] { "Status: {0}", "Stato: {0}", "Estado: {0}", "État : {0}", "状态：{0}", "स्थिति: {0}", "الحالة: {0}" },
        ["stato_in_corso"] = new[] { "Processing {0} files...", "Elaborazione di {0} file in corso...", "Procesando {0} archivos...", "Traitement de {0} fichiers...", "正在处理 {0} 个文件...", "{0} फ़ाइलें संसाधित हो रही हैं...", "جارٍ معالجة {0} ملفات..." },
        ["stato_fatto"] = new[] { "Done: {0} files processed.", "Fatto: {0} file elaborati.", "Listo: {0} archivos procesados.", "Terminé : {0} fichiers traités.", "完成：已处理 {0} 个文件。", "पूर्ण: {0} फ़ाइलें संसाधित।", "تم: معالجة {0} ملفات." },
        ["stato_salvati"] = new[] { "Done: {0} files saved in {1}.", "Fatto: {0} file salvati in {1}.", "Listo: {0} archivos guardados en {1}.", "Terminé : {0} fichiers enregistrés dans {1}.", "完成：{0} 个文件已保存到 {1}。", "पूर्ण: {0} फ़ाइलें {1} में सहेजी गईं।", "تم: حفظ {0} ملفات في {1}." },
        ["stato_con_errori"] = new[] { "Finished with {0} errors.", "Completato con {0} errori.", "Finalizado con {0} errores.", "Terminé avec {0} erreurs.", "完成，有 {0} 个错误。", "{0} त्रुटियों के साथ पूर्ण।", "انتهى مع {0} أخطاء." },
        ["file_in_coda"] = new[] { "Files queued: {0}", "File in coda: {0}", "Archivos en cola: {0}", "Fichiers en attente : {0}", "队列中的文件：{0}", "कतार में फ़ाइलें: {0}", "ملفات في الانتظار: {0}" },
        ["mantieni_in_primo_piano"] = new[] { "Keep always on top", "Mantieni sempre in primo piano", "Mantener siempre visible", "Toujours au premier plan", "保持在最前", "हमेशा सबसे ऊपर रखें", "إبقاؤها في المقدمة دائمًا" },
        ["apri_le_impostazioni"] = new[] { "Open the settings", "Apri le impostazioni", "Abrir la configuración", "Ouvrir les paramètres", "打开设置", "सेटिंग्स खोलें", "فتح الإعدادات" },
        ["impossibile_leggere_trascinati"] = new[] { "The dragged data could not be read: ", "Impossibile leggere i dati trascinati: ", "No se han podido leer los datos arrastrados: ", "Impossible de lire les données glissées : ", "无法读取拖入的数据：", "खींचा गया डेटा पढ़ा नहीं जा सका: ", "تعذّرت قراءة البيانات المسحوبة: " },
        ["nessun_file_utilizzabile"] = new[] { "No usable file. Formats offered: ", "Nessun file utilizzabile. Formati offerti: ", "Ningún archivo utilizable. Formatos ofrecidos: ", "Aucun fichier utilisable. Formats proposés : ", "没有可用的文件。提供的格式：", "कोई उपयोग योग्य फ़ाइल नहीं। प्रस्तुत प्रारूप: ", "لا يوجد ملف قابل للاستخدام. الصيغ المعروضة: " },
        ["non_leggibili"] = new[] { "(unreadable)", "(non leggibili)", "(ilegibles)", "(illisibles)", "（无法读取）", "(अपठनीय)", "(غير قابلة للقراءة)" },
        ["niente_attivo"] = new[] { "Neither PDF conversion nor renaming is active: the files you dropped would stay unchanged.", "Non sono attive ne' la conversione in PDF ne' la ridenominazione: i file trascinati resterebbero invariati.", "No están activas ni la conversión a PDF ni el cambio de nombre: los archivos quedarían igual.", "Ni la conversion PDF ni le renommage ne sont activés : les fichiers resteraient inchangés.", "PDF 转换和重命名都未启用：拖入的文件将保持不变。", "न PDF रूपांतरण सक्षम है और न नाम बदलना: फ़ाइलें जैसी थीं वैसी रह जाएंगी।", "لم يُفعّل التحويل إلى PDF ولا إعادة التسمية: ستبقى الملفات كما هي." },
        ["niente_attivo_rimedio"] = new[] { "Open the settings (double-click the app icon) and switch at least one of them on.", "Apri le impostazioni (doppio clic sull'icona dell'app) e attivane almeno una.", "Abre la configuración (doble clic en el icono de la aplicación) y activa al menos una.", "Ouvrez les paramètres (double-clic sur l'icône de l'application) et activez-en au moins un.", "打开设置（双击应用图标），至少启用其中一项。", "सेटिंग्स खोलें (ऐप आइकन पर डबल क्लिक) और कम से कम एक चालू करें।", "افتح الإعدادات (نقرتان على أيقونة التطبيق) وفعّل واحدًا على الأقل." },
        ["formato_non_supportato"] = new[] { "File format not supported for PDF conversion: '{0}'", "Formato file non supportato per la conversione in PDF: '{0}'", "Formato de archivo no admitido para la conversión a PDF: '{0}'", "Format de fichier non pris en charge pour la conversion PDF : '{0}'", "不支持转换为 PDF 的文件格式：'{0}'", "PDF रूपांतरण के लिए असमर्थित फ़ाइल प्रारूप: '{0}'", "صيغة ملف غير مدعومة للتحويل إلى PDF: '{0}'" },
        ["non_possibile_elaborare"] = new[] { "'{0}' could not be processed.", "Non e' stato possibile elaborare '{0}'.", "No se ha podido procesar '{0}'.", "Impossible de traiter « {0} ».", "无法处理 '{0}'。", "'{0}' संसाधित नहीं हो सकी।", "تعذّرت معالجة '{0}'." },
        ["dettagli_tecnici"] = new[] { "Technical details in: {0}", "Dettagli tecnici in: {0}", "Detalles técnicos en: {0}", "Détails techniques dans : {0}", "技术细节在：{0}", "तकनीकी विवरण यहाँ: {0}", "التفاصيل التقنية في: {0}" },
        #endregion
        #region Etichette della rappresentazione HTML delle e-mail
        ["pdf_da"] = new[] { "From", "Da", "De", "De", "发件人", "प्रेषक", "من" },
        ["pdf_inviato"] = new[] { "Sent", "Inviato", "Enviado", "Envoyé", "发送时间", "भेजा गया", "أُرسل" },
        ["pdf_a"] = new[] { "To", "A", "Para", "À", "收件人", "प्राप्तकर्ता", "إلى" },
        ["pdf_cc"] = new[] { "Cc", "Cc", "CC", "Cc", "抄送", "प्रतिलिपि", "نسخة" },
        ["pdf_ccn"] = new[] { "Bcc", "Ccn", "CCO", "Cci", "密送", "गुप्त प्रतिलिपि", "نسخة مخفية" },
        ["pdf_oggetto"] = new[] { "Subject", "Oggetto", "Asunto", "Objet", "主题", "विषय", "الموضوع" },
        ["pdf_allegati"] = new[] { "Attachments", "Allegati", "Adjuntos", "Pièces jointes", "附件", "अटैचमेंट", "المرفقات" },
        ["pdf_priorita"] = new[] { "Importance", "Priorità", "Importancia", "Importance", "重要性", "महत्व", "الأهمية" },
        ["pdf_categorie"] = new[] { "Categories", "Categorie", "Categorías", "Catégories", "类别", "श्रेणियाँ", "الفئات" },
        ["pdf_completamento"] = new[] { "Follow up", "Completamento", "Seguimiento", "Suivi", "后续处理", "अनुवर्ती कार्रवाई", "المتابعة" },
        ["pdf_stato_completamento"] = new[] { "Follow up status", "Stato completamento", "Estado del seguimiento", "État du suivi", "后续处理状态", "अनुवर्ती स्थिति", "حالة المتابعة" },
        ["pdf_firmato_da"] = new[] { "Signed by", "Firmato da", "Firmado por", "Signé par", "签名人", "हस्ताक्षरकर्ता", "موقّع من" },
        ["pdf_alta"] = new[] { "High", "Alta", "Alta", "Haute", "高", "उच्च", "عالية" },
        ["pdf_bassa"] = new[] { "Low", "Bassa", "Baja", "Basse", "低", "निम्न", "منخفضة" },
        ["pdf_normale"] = new[] { "Normal", "Normale", "Normal", "Normale", "普通", "सामान्य", "عادية" },
        #endregion
    };
}
