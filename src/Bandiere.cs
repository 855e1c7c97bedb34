using System;
using System.Drawing;
using System.Drawing.Drawing2D;

/// <summary>
/// Le bandiere dei seletori della lingua, disegnate alla grandezza giusta e in ogni caso:
/// con Tabler veniva fuori a caso — la Cina un rosso piatto, la Russia bianca e gialla
/// (0063) — quindi ora stanno nel programma, che si comporta come ci si aspetta.
///
/// La proporzione fissa 3:2 per tutte. Le bandiere *vere* hanno pure loro proporzioni
/// diverse (Regno Unito ~2:1, Stati Uniti 1,9:1, ecc.): per uniformare l'interfaccia la
/// si fissa qui.
/// </summary>
public static class Bandiere
{
    /// <summary>
    /// La bandiera della lingua, larga <paramref name="larghezza"/> e alta due terzi: ogni
    /// chiamata disegna una <c>Bitmap</c> nuova. Una lingua sconosciuta riceve quella del
    /// Regno Unito.
    /// </summary>
    public static Bitmap Dai(string lingua, int larghezza)
    {
        // The height is two thirds of the width, rounded, and never below 2. A width of 24 gives
        // 16, and a width of 20 gives 13.
        int altezza = Math.Max(2, (int)Math.Round(larghezza * 2.0 / 3.0));
        // Each call returns a new Bitmap, and the caller must dispose it.
        var bmp = new Bitmap(larghezza, altezza);
        using var g = Graphics.FromImage(bmp);
        g.SmoothingMode = SmoothingMode.AntiAlias;
        g.PixelOffsetMode = PixelOffsetMode.HighQuality;

        // Codes are matched exactly, so any value not listed, "IT" among them, gets the United
        // Kingdom flag.
        switch (lingua)
        {
            case "it": Tricolore(g, larghezza, altezza, Da(0, 140, 69), Color.White, Da(205, 33, 42)); break;
            case "fr": Tricolore(g, larghezza, altezza, Da(0, 85, 164), Color.White, Da(239, 65, 53)); break;
            case "es": Spagna(g, larghezza, altezza); break;
            case "zh": Cina(g, larghezza, altezza); break;
            case "hi": India(g, larghezza, altezza); break;
            case "ar": ArabiaSaudita(g, larghezza, altezza); break;
            default: RegnoUnito(g, larghezza, altezza); break;
        }
        // Sottile bordo scuro: una bandiera con i bordi chiari su un pulsante chiaro
        // sparisce (bianco su bianco del menu a tendina).
        Bordo(g, larghezza, altezza);
        return bmp;
    }

    private static Color Da(int r, int v, int b) => Color.FromArgb(r, v, b);

    private static void Bordo(Graphics g, int larghezza, int altezza)
    {
        // This is black at alpha 60 of 255, so the edge darkens whatever colour lies beneath it.
        using var pen = new Pen(Color.FromArgb(60, 0, 0, 0));
        // DrawRectangle covers x through x + width, so subtracting 1 keeps the edge on the last
        // pixel row and column.
        g.DrawRectangle(pen, 0, 0, larghezza - 1, altezza - 1);
    }

    private static void Tricolore(Graphics g, int larghezza, int altezza,
        Color a, Color b, Color c)
    {
        // The stripe edges come from rounded thirds, so the three widths always add up to the full
        // width. A width of 20 gives edges at 7 and 13, and stripes of 7, 6 and 7.
        int terza = (int)Math.Round(larghezza / 3.0);
        int duaterze = (int)Math.Round(larghezza * 2.0 / 3.0);
        using var brA = new SolidBrush(a);
        using var brB = new SolidBrush(b);
        using var brC = new SolidBrush(c);
        g.FillRectangle(brA, 0, 0, terza, altezza);
        g.FillRectangle(brB, terza, 0, duaterze - terza, altezza);
        g.FillRectangle(brC, duaterze, 0, larghezza - duaterze, altezza);
    }

    private static void Spagna(Graphics g, int larghezza, int altezza)
    {
        // The red bands are a quarter of the height each and the yellow one fills the middle. A
        // height of 16 gives 4, 8 and 4.
        int sesta = (int)Math.Round(altezza / 4.0);
        using var brRosso = new SolidBrush(Da(170, 21, 27));
        using var brGiallo = new SolidBrush(Da(241, 191, 0));
        g.FillRectangle(brRosso, 0, 0, larghezza, altezza);
        g.FillRectangle(brGiallo, 0, sesta, larghezza, altezza - sesta * 2);
    }

    /// <summary>
    /// Cina: fondo rosso e cinque stelle gialle, una grande in alto a sinistra e quattro
    /// piccole attorno.
    /// </summary>
    private static void Cina(Graphics g, int larghezza, int altezza)
    {
        using var brRosso = new SolidBrush(Da(238, 28, 37));
        using var brGiallo = new SolidBrush(Da(255, 222, 0));
        g.FillRectangle(brRosso, 0, 0, larghezza, altezza);

        // Star sizes follow the height only, so they keep the same look at any width.
        float altezzaStella = altezza * 0.17f;
        float altezzaPiccola = altezza * 0.075f;

        // La stella grande, in alto a sinistra
        Stella(g, brGiallo, larghezza * 0.17f, altezza * 0.30f, altezzaStella);

        // Quattro stelle piccole ad arco attorno alla grande
        float[][] piccole =
        {
            new[] { 0.34f, 0.13f },
            new[] { 0.41f, 0.26f },
            new[] { 0.41f, 0.44f },
            new[] { 0.34f, 0.57f },
        };
        foreach (var p in piccole)
            Stella(g, brGiallo, larghezza * p[0], altezza * p[1], altezzaPiccola);
    }

    /// <summary>
    /// India: tre bande orizzontali (zafferano, bianca, verde) e al centro un emblema blu
    /// (la ruota).  Il disegno ufficiale aggiunge anche una raggiera dietro l'emblema; per
    /// l'interfaccia è sufficiente la sola ruota.
    /// </summary>
    private static void India(Graphics g, int larghezza, int altezza)
    {
        // Rounded band edges, as in Tricolore, make the three bands add up to the full height.
        int bandaUno = (int)Math.Round(altezza / 3.0);
        int bandaDue = (int)Math.Round(altezza * 2.0 / 3.0);
        using var brArancio = new SolidBrush(Da(255, 153, 51));
        using var brBianco = new SolidBrush(Color.White);
        using var brVerde = new SolidBrush(Da(19, 136, 8));

        g.FillRectangle(brArancio, 0, 0, larghezza, bandaUno);
        g.FillRectangle(brBianco, 0, bandaUno, larghezza, bandaDue - bandaUno);
        g.FillRectangle(brVerde, 0, bandaDue, larghezza, altezza - bandaDue);

        // La ruota centrale: cerchio esterno e dodici raggi.
        Color blu = Da(0, 0, 128);
        float cx = larghezza / 2f;
        float cy = altezza / 2f;
        float raggioDisco = altezza * 0.145f;
        // The lower bounds on pen widths keep the wheel visible on very small flags.
        using var pen = new Pen(blu, Math.Max(0.7f, altezza * 0.035f));
        g.DrawEllipse(pen, cx - raggioDisco, cy - raggioDisco, raggioDisco * 2, raggioDisco * 2);
        using var penRaggio = new Pen(blu, Math.Max(0.5f, altezza * 0.022f));
        for (int i = 0; i < 12; i++)
        {
            // There are twelve spokes, 30° apart, starting from the right.
            double angolo = i * Math.PI / 6.0;
            float cosx = (float)Math.Cos(angolo);
            float siny = (float)Math.Sin(angolo);
            g.DrawLine(penRaggio, cx, cy, cx + cosx * raggioDisco, cy + siny * raggioDisco);
        }
    }

    /// <summary>
    /// Arabia Saudita: fondo verde con la scritta "لا إله إلا الله مُحمد رسول الله" sopra (in
    /// bianco, qui abbozzata) e la spada al di sotto.  La scritta ufficiale è in arabo e
    /// su due righe; per l'interfaccia sarebbe appena leggibile: la si rende come una fila di
    /// tratti bianchi, la spada come una riga orizzontale con l'elsa verso destra.
    /// </summary>
    private static void ArabiaSaudita(Graphics g, int larghezza, int altezza)
    {
        using var brVerde = new SolidBrush(Da(22, 96, 67));
        g.FillRectangle(brVerde, 0, 0, larghezza, altezza);

        using var pen = new Pen(Color.White, Math.Max(0.8f, altezza * 0.055f))
        {
            StartCap = LineCap.Round,
            EndCap = LineCap.Round,
        };

        // La scritta (sta sopra la spada, bianco su verde).
        float yScritta = altezza * 0.36f;
        float dasx = larghezza * 0.16f;
        float adx = larghezza * 0.84f;
        // Cinque brevi tratti: la rende leggibile solo come "scritta finta",
        // non come foglia indistinta di alberi.
        for (int i = 0; i < 5; i++)
        {
            float xs = dasx + (adx - dasx) * i / 5f;
            float xd = (adx - dasx) / 5f * 0.62f;
            g.DrawLine(pen, xs, yScritta, xs + xd, yScritta);
        }

        // La spada: una riga orizzontale in basso e, verso destra, l'elsa verticale.
        float ys = altezza * 0.66f;
        g.DrawLine(pen, dasx, ys, adx - larghezza * 0.06f, ys);
        g.DrawLine(pen, adx - larghezza * 0.05f, ys - altezza * 0.09f,
            adx - larghezza * 0.05f, ys + altezza * 0.09f);
    }

    /// <summary>
    /// Regno Unito: sfondo blu e la <strong>Union Jack</strong> in formato ridotto: le
    /// diagonali bianche e rosse e la croce centrale rossa bordata di bianco.
    /// </summary>
    private static void RegnoUnito(Graphics g, int larghezza, int altezza)
    {
        using var brBlu = new SolidBrush(Da(1, 33, 105));
        g.FillRectangle(brBlu, 0, 0, larghezza, altezza);

        Color rossoBandiera = Da(200, 16, 46);
        // Le due diagonali, bianca larga sotto e rossa sottile sopra.
        using (var penBianco = new Pen(Color.White, altezza * 0.30f))
        using (var penRosso = new Pen(rossoBandiera, altezza * 0.13f))
        {
            // White is drawn first and red second, so the thin red diagonal sits on top of the
            // wide white one.
            foreach (var p in new[] { penBianco, penRosso })
            {
                g.DrawLine(p, 0, 0, larghezza, altezza);
                g.DrawLine(p, larghezza, 0, 0, altezza);
            }
        }

        // La croce di San Giorgio, rossa su una croce bianca più larga.
        using var brBianco = new SolidBrush(Color.White);
        using var brRosso = new SolidBrush(rossoBandiera);
        // spessoreBlu is the width of the red bars, drawn over the wider white ones.
        float spessoreBianco = altezza * 0.34f;
        float spessoreBlu = altezza * 0.20f;
        // Bianca, verticale e orrizzontale, sotto.
        g.FillRectangle(brBianco, larghezza / 2f - spessoreBianco / 2, 0, spessoreBianco, altezza);
        g.FillRectangle(brBianco, 0, altezza / 2f - spessoreBianco / 2, larghezza, spessoreBianco);
        // Rossa, verticale e orrizzontale, sopra.
        g.FillRectangle(brRosso, larghezza / 2f - spessoreBlu / 2, 0, spessoreBlu, altezza);
        g.FillRectangle(brRosso, 0, altezza / 2f - spessoreBlu / 2, larghezza, spessoreBlu);
    }

    /// <summary>
    /// Stella a cinque punte a partire da un centro e un raggio: cinque punte esterne
    /// alternate a cinque interne (a metà circa), con una rotazione di -90° per orientarla.
    /// </summary>
    private static void Stella(Graphics g, Brush pennello, float centroX, float centroY, float raggio)
    {
        var punti = new PointF[10];
        for (int i = 0; i < 10; i++)
        {
            // With y growing downward, -90° puts the first point straight up.
            double angolo = -Math.PI / 2 + i * Math.PI / 5; // -90°, poi passi da 36°
            // Even points are outer tips. Odd points sit at 0.382 of the radius and form the inner
            // corners.
            float r = i % 2 == 0 ? raggio : raggio * 0.382f;
            punti[i] = new PointF(
                centroX + (float)Math.Cos(angolo) * r,
                centroY + (float)Math.Sin(angolo) * r);
        }
        g.FillPolygon(pennello, punti);
    }
}
