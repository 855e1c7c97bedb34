/*
 * Draws one-colour pictograms on demand, each a new square bitmap of side lato in the colour the
 * caller passes, which then owns and disposes it. Every method draws with antialiasing, and pen
 * widths grow with the side but have a floor, so small sizes stay readable. Comporre puts two of
 * these images side by side in one strip. Importa and Esporta share the Freccia drawing, and Piu,
 * Croce and Freccia share the pen built by Tratto.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

// pittogrammi disegnati al volo in un solo colore, dato da chi li chiede
public static class Icone {
  // prima immagine a sinistra, seconda a destra, separate da gap
  public static Bitmap Comporre(Bitmap colonna1, Bitmap colonna2, int lato, int gap) {
    // The strip is two squares plus the gap: with lato 16 and gap 4 it is 36 by 16, and the second
    // image starts at x 20. A null image leaves its slot empty but still takes up the space, so
    // the second image sits in the same place either way.
    var bmp = new Bitmap(lato * 2 + gap, lato);
    using var g = Graphics.FromImage(bmp);
    g.SmoothingMode = SmoothingMode.AntiAlias;
    if (colonna1 != null) g.DrawImageUnscaled(colonna1, 0, 0);
    if (colonna2 != null) g.DrawImageUnscaled(colonna2, lato + gap, 0);
    return bmp;
  }

  public static Bitmap Ingranaggio(int lato, Color colore) {
    var bmp = new Bitmap(lato, lato);
    using var g = Graphics.FromImage(bmp);
    g.SmoothingMode = SmoothingMode.AntiAlias;
    var centro = lato / 2f;
    // The 1.4 floor takes over below a side of about 13; at lato 16 the ring is 1.76 wide.
    var spessore = Math.Max(1.4f, lato * 0.11f);
    var corpo = lato * 0.26f;        // raggio del cerchio interno
    var dente = lato * 0.40f;        // fin dove arrivano i denti
    var larghezzaDente = Math.Max(1.4f, lato * 0.13f);

    using var corona = new Pen(colore, spessore);
    g.DrawEllipse(corona, centro - corpo, centro - corpo, corpo * 2, corpo * 2);

    using var punta = new Pen(colore, larghezzaDente) { StartCap = LineCap.Round, EndCap = LineCap.Round };
    // The angle steps by π/3, giving teeth at 0, 60, 120, 180, 240 and 300 degrees around the
    // centre.
    for (var i = 0; i < 6; i++) { // sei denti, come un rocchetto
      var angolo = i * Math.PI / 3;
      var ux = (float)Math.Cos(angolo);
      var uy = (float)Math.Sin(angolo);
      // For lato 20, corpo is 5.2 and spessore 2.2, so each tooth starts at radius 4.76 and ends
      // at dente, 8.
      var da = corpo - spessore * 0.2f; // un filo dentro al cerchietto, per non lasciare un buco
      g.DrawLine(punta, centro + ux * da, centro + uy * da, centro + ux * dente, centro + uy * dente);
    }
    return bmp;
  }

  public static Bitmap Uscita(int lato, Color colore) {
    var bmp = new Bitmap(lato, lato);
    using var g = Graphics.FromImage(bmp);
    g.SmoothingMode = SmoothingMode.AntiAlias;
    var spessore = Math.Max(1.5f, lato * 0.08f);
    using var tratto = new Pen(colore, spessore) { StartCap = LineCap.Round, EndCap = LineCap.Round, LineJoin = LineJoin.Round };

    // la cornice aperta a destra: è l'uscio
    var x0 = lato * 0.25f;
    // For lato 20 the frame starts at x 5 and y 3, is 7 wide and 14 high.
    var y0 = lato * 0.15f;
    var ampiezza = lato * 0.35f;
    var altezza = lato - y0 * 2;
    // The top line, the left side and the bottom line are drawn, and the right side is left out,
    // so the frame stays open toward the arrow.
    g.DrawLine(tratto, x0 + ampiezza, y0, x0, y0);
    g.DrawLine(tratto, x0, y0, x0, y0 + altezza);
    g.DrawLine(tratto, x0, y0 + altezza, x0 + ampiezza, y0 + altezza);

    // la freccia che esce, puntata a destra
    var yFreccia = lato * 0.5f;
    // The shaft starts inside the frame, 40% across its width, and runs to 85% of the side.
    var partenza = x0 + ampiezza * 0.4f;
    var punta = lato * 0.85f;
    var alette = lato * 0.15f;
    g.DrawLine(tratto, partenza, yFreccia, punta, yFreccia);
    // The wings move the same amount in x and y, so they leave the tip at 45 degrees.
    g.DrawLine(tratto, punta, yFreccia, punta - alette, yFreccia - alette);
    g.DrawLine(tratto, punta, yFreccia, punta - alette, yFreccia + alette);
    return bmp;
  }

  // un foglio con l'angolo in alto a destra piegato
  public static Bitmap Documento(int lato, Color colore) {
    var bmp = new Bitmap(lato, lato);
    using var g = Graphics.FromImage(bmp);
    g.SmoothingMode = SmoothingMode.AntiAlias;
    using var tratto = new Pen(colore, Math.Max(1.2f, lato * 0.075f)) {
      LineJoin = LineJoin.Round, StartCap = LineCap.Round, EndCap = LineCap.Round
    };
    using var foglio = new GraphicsPath();
    // The top edge stops at 0.62 and the next point drops to 0.80, 0.28, which cuts off the
    // top-right corner that the fold fills.
    foglio.AddLines(new[] {
      new PointF(lato * 0.20f, lato * 0.10f), new PointF(lato * 0.62f, lato * 0.10f),
      new PointF(lato * 0.80f, lato * 0.28f), new PointF(lato * 0.80f, lato * 0.90f),
      new PointF(lato * 0.20f, lato * 0.90f)
    });
    // Closing the figure draws the left edge back up to the first point.
    foglio.CloseFigure();
    g.DrawPath(tratto, foglio);
    // la piega d'angolo
    g.DrawLines(tratto, new[] { new PointF(lato * 0.62f, lato * 0.10f), new PointF(lato * 0.62f, lato * 0.28f), new PointF(lato * 0.80f, lato * 0.28f) });
    return bmp;
  }

  // matita inclinata con la punta in basso, sopra una riga
  public static Bitmap Matita(int lato, Color colore) {
    var bmp = new Bitmap(lato, lato);
    using var g = Graphics.FromImage(bmp);
    g.SmoothingMode = SmoothingMode.AntiAlias;
    // Drawing takes place around the centre, turned 45 degrees, so the body and tip below are laid
    // out as an upright pencil.
    g.TranslateTransform(lato / 2f, lato / 2f);
    g.RotateTransform(45);
    using var tratto = new Pen(colore, Math.Max(1.3f, lato * 0.09f)) { LineJoin = LineJoin.Round, StartCap = LineCap.Round, EndCap = LineCap.Round };
    var larghezza = lato * 0.14f;
    var lunghezza = lato * 0.35f;
    g.DrawRectangle(tratto, -larghezza / 2, -lunghezza, larghezza, lunghezza);
    // The tip triangle goes from the bottom of the body, y 0, down to 60% of the body's length.
    g.DrawPolygon(tratto, new[] { new PointF(-larghezza / 2, 0), new PointF(larghezza / 2, 0), new PointF(0, lunghezza * 0.6f) });
    // Without the reset the baseline would be turned 45 degrees as well; after it, the line is
    // drawn flat near the bottom.
    g.ResetTransform();
    g.DrawLine(tratto, lato * 0.2f, lato * 0.85f, lato * 0.8f, lato * 0.85f);
    return bmp;
  }

  // cerchio con una metà piena: il pulsante del cambio fra tema chiaro e scuro
  public static Bitmap Tema(int lato, Color colore) {
    var bmp = new Bitmap(lato, lato);
    using var g = Graphics.FromImage(bmp);
    g.SmoothingMode = SmoothingMode.AntiAlias;
    var centro = lato / 2f;
    var raggio = lato * 0.32f;
    var cerchio = new RectangleF(centro - raggio, centro - raggio, raggio * 2, raggio * 2);
    using var contorno = new Pen(colore, Math.Max(1.2f, lato * 0.09f));
    g.DrawEllipse(contorno, cerchio);
    using var piena = new SolidBrush(colore);
    // Starting at -90 degrees (straight up) and sweeping 180 clockwise fills the right half.
    g.FillPie(piena, cerchio.X, cerchio.Y, cerchio.Width, cerchio.Height, -90, 180); // la metà destra
    return bmp;
  }

  // segno di spunta per le voci attive del menu
  public static Bitmap Spunta(int lato, Color colore) {
    var bmp = new Bitmap(lato, lato);
    using var g = Graphics.FromImage(bmp);
    g.SmoothingMode = SmoothingMode.AntiAlias;
    // The width is lato/7 but never less than 2, so a 12-pixel check is still 2 wide.
    using var segno = new Pen(colore, Math.Max(2f, lato / 7f)) { StartCap = LineCap.Round, EndCap = LineCap.Round, LineJoin = LineJoin.Round };
    g.DrawLines(segno, new[] {
      new PointF(lato * 0.20f, lato * 0.52f), new PointF(lato * 0.42f, lato * 0.74f), new PointF(lato * 0.80f, lato * 0.28f)
    });
    return bmp;
  }

  // stella a cinque punte: piena, o vuota col contorno
  public static Bitmap Stella(int lato, Color colore, bool piena = true) {
    var bmp = new Bitmap(lato, lato);
    using var g = Graphics.FromImage(bmp);
    g.SmoothingMode = SmoothingMode.AntiAlias;
    var centro = lato / 2f;
    var spessore = Math.Max(1.4f, lato / 9f);
    // The outline version shrinks the radius by half the stroke, so its outer edge ends where the
    // filled star's edge does.
    var esterno = lato * 0.46f - (piena ? 0 : spessore / 2);
    var interno = esterno * 0.42f;
    var punti = new PointF[10];
    // Ten vertices, 36 degrees apart, starting at the top (-90), alternate between the outer and
    // inner radius; even indices are the five points.
    for (var i = 0; i < 10; i++) {
      var angolo = Math.PI / 180 * (i * 36 - 90);
      var raggio = i % 2 == 0 ? esterno : interno;
      punti[i] = new PointF(centro + (float)(Math.Cos(angolo) * raggio), centro + (float)(Math.Sin(angolo) * raggio));
    }
    if (piena) {
      using var riempimento = new SolidBrush(colore);
      g.FillPolygon(riempimento, punti);
    } else {
      using var contorno = new Pen(colore, spessore) { LineJoin = LineJoin.Round };
      g.DrawPolygon(contorno, punti);
    }
    return bmp;
  }

  public static Bitmap Piu(int lato, Color colore) {
    var bmp = new Bitmap(lato, lato);
    using var g = Graphics.FromImage(bmp);
    g.SmoothingMode = SmoothingMode.AntiAlias;
    using var tratto = Tratto(colore, lato);
    var centro = lato / 2f;
    // Each arm runs 0.34 of the side from the centre: for lato 20 the plus spans from 3.2 to 16.8.
    var raggio = lato * 0.34f;
    g.DrawLine(tratto, centro - raggio, centro, centro + raggio, centro);
    g.DrawLine(tratto, centro, centro - raggio, centro, centro + raggio);
    return bmp;
  }

  public static Bitmap Croce(int lato, Color colore) {
    var bmp = new Bitmap(lato, lato);
    using var g = Graphics.FromImage(bmp);
    g.SmoothingMode = SmoothingMode.AntiAlias;
    using var tratto = Tratto(colore, lato);
    // Both diagonals run from 0.24 to 0.76 of the side, so the cross stays centred.
    var serramento = lato * 0.24f;
    var cerniera = lato * 0.76f;
    g.DrawLine(tratto, serramento, serramento, cerniera, cerniera);
    g.DrawLine(tratto, cerniera, serramento, serramento, cerniera);
    return bmp;
  }

  // freccia verso il basso (importa) o verso l'alto (esporta) sopra una base
  public static Bitmap Importa(int lato, Color colore) => Freccia(lato, colore, true);
  public static Bitmap Esporta(int lato, Color colore) => Freccia(lato, colore, false);

  static Bitmap Freccia(int lato, Color colore, bool versoIlBasso) {
    var bmp = new Bitmap(lato, lato);
    using var g = Graphics.FromImage(bmp);
    g.SmoothingMode = SmoothingMode.AntiAlias;
    using var tratto = Tratto(colore, lato);
    var centro = lato / 2f;
    // Down means tail at 0.14 and tip at 0.60; up swaps them. Either way the arrow ends above the
    // baseline at 0.84.
    var punta = versoIlBasso ? lato * 0.60f : lato * 0.14f;
    var coda = versoIlBasso ? lato * 0.14f : lato * 0.60f; // la freccia sta sopra la base
    var aletta = lato * 0.20f;
    g.DrawLine(tratto, centro, coda, centro, punta);
    // The wings sit aletta behind the tip, above it for a downward arrow and below it for an
    // upward one.
    g.DrawLine(tratto, centro - aletta, punta + (versoIlBasso ? -aletta : aletta), centro, punta);
    g.DrawLine(tratto, centro + aletta, punta + (versoIlBasso ? -aletta : aletta), centro, punta);
    g.DrawLine(tratto, lato * 0.18f, lato * 0.84f, lato * 0.82f, lato * 0.84f);
    return bmp;
  }

  /// <summary>
  /// The width is lato/8 but never less than 1.6: 3 at lato 24, and the floor applies below a side
  /// of 13.
  /// </summary>
  static Pen Tratto(Color colore, int lato) =>
    new Pen(colore, Math.Max(1.6f, lato / 8f)) { StartCap = LineCap.Round, EndCap = LineCap.Round, LineJoin = LineJoin.Round };
}
