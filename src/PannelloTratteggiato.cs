/*
 * Panel that paints a grey, dashed, rounded outline over its normal content and redraws it on
 * resize. The corner radius follows the panel's font, with a minimum of 6 px.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

/// <summary>
/// Riquadro con bordo tratteggiato arrotondato.
/// </summary>
public class PannelloTratteggiato : Panel
{
    public PannelloTratteggiato()
    {
        SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);

        Graphics g = e.Graphics;
        g.SmoothingMode = SmoothingMode.AntiAlias;

        int raggio = Math.Max(6, this.Font.Height / 2);
        // The outline is inset 1 px at the left and top and 2 px at the right and bottom, so the
        // 1.5 px pen stays inside the client area. Each arc fills a square twice the radius wide,
        // for example 12x12 at radius 6.
        Rectangle rettangolo = new Rectangle(1, 1, Width - 3, Height - 3);
        using GraphicsPath percorso = new GraphicsPath();
        percorso.AddArc(rettangolo.X, rettangolo.Y, raggio * 2, raggio * 2, 180, 90);
        percorso.AddArc(rettangolo.Right - raggio * 2, rettangolo.Y, raggio * 2, raggio * 2, 270, 90);
        percorso.AddArc(rettangolo.Right - raggio * 2, rettangolo.Bottom - raggio * 2, raggio * 2, raggio * 2, 0, 90);
        percorso.AddArc(rettangolo.X, rettangolo.Bottom - raggio * 2, raggio * 2, raggio * 2, 90, 90);
        percorso.CloseFigure();

        using Pen penna = new Pen(Color.FromArgb(180, 180, 180), 1.5f);
        penna.DashStyle = DashStyle.Dash;
        penna.DashPattern = new float[] { 4, 3 };
        g.DrawPath(penna, percorso);
    }
}
