/*
 * Draws an envelope icon scaled to the control's current size, keeping no state between paints.
 * Layers are painted in order, so each one covers the one before: the envelope body and flap, then
 * a lined white sheet over the envelope's upper third, then a red badge with a white downward
 * arrow. Every size comes from Width and Height.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

/// <summary>
/// Icona stilizzata di una busta con badge rosso.
/// </summary>
public class IconaBusta : Control
{
    public IconaBusta()
    {
        SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
        // Transparent is accepted here only because SupportsTransparentBackColor is enabled just
        // above. ResizeRedraw repaints the icon at its new scale.
        BackColor = Color.Transparent;
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        Graphics g = e.Graphics;
        g.SmoothingMode = SmoothingMode.AntiAlias;

        Color coloreBusta = Color.FromArgb(197, 217, 241);
        Color contornoBusta = Color.FromArgb(140, 175, 218);
        Color coloreBadge = Color.FromArgb(214, 61, 45);

        int margine = Width / 12;
        Rectangle busta = new Rectangle(margine, Height / 3, Width - margine * 2, Height * 2 / 3 - margine);

        using (SolidBrush pennello = new SolidBrush(coloreBusta))
        {
            using (Pen penna = new Pen(contornoBusta, 1.5f))
            {
                g.FillRectangle(pennello, busta);
                g.DrawRectangle(penna, busta);
                Point[] lembo = new Point[]
                {
                    new Point(busta.Left, busta.Top),
                    new Point(busta.Left + busta.Width / 2, busta.Top + busta.Height / 2),
                    new Point(busta.Right, busta.Top)
                };
                g.DrawLines(penna, lembo);
            }
        }

        int larghezzaSfusa = busta.Width / 2;
        // The sheet is half the envelope's width and centred. It runs from the top margin to a
        // third of the way into the envelope. For 48x48, margine is 4, the envelope is (4,16) at
        // 40x28, and the sheet is (14,4) at 20x21.
        Rectangle sfusa = new Rectangle(busta.Left + (busta.Width - larghezzaSfusa) / 2, margine, larghezzaSfusa, busta.Top - margine + busta.Height / 3);
        using (SolidBrush pennello = new SolidBrush(Color.White))
        {
            using (Pen penna = new Pen(Color.FromArgb(190, 190, 190)))
            {
                g.FillRectangle(pennello, sfusa);
                g.DrawRectangle(penna, sfusa);
            }
        }

        using (Pen rigaPen = new Pen(Color.FromArgb(205, 205, 205)))
        {
            // A minimum gap of 3 px keeps small icons from filling solid. With a height of 21,
            // lines fall at y 7, 10, 13, 16 and 19, inset half a gap on each side.
            int gapRighe = Math.Max(3, sfusa.Height / 6);
            for (int y = sfusa.Top + gapRighe; y < sfusa.Bottom - gapRighe; y += gapRighe)
            {
                g.DrawLine(rigaPen, sfusa.Left + gapRighe / 2, y, sfusa.Right - gapRighe / 2, y);
            }
        }

        // For 48x48, the badge is a 16 px circle at (28,30).
        int diametro = Math.Max(12, Width / 3);
        Rectangle badge = new Rectangle(Width - diametro - margine, Height - diametro - margine / 2, diametro, diametro);
        using (SolidBrush pennello = new SolidBrush(coloreBadge))
        {
            g.FillEllipse(pennello, badge);
        }
        using Pen simbolo = new Pen(Color.White, Math.Max(2f, diametro / 10f)) { StartCap = LineCap.Round, EndCap = LineCap.Round };
        // The arrow's shaft spans the middle half of the badge. Two strokes, each a fifth of the
        // width across, meet at its lower tip.
        int xCentro = badge.Left + badge.Width / 2;
        int yAlto = badge.Top + badge.Height / 4;
        int yBasso = badge.Bottom - badge.Height / 4;
        int delta = badge.Width / 5;
        g.DrawLine(simbolo, xCentro, yAlto, xCentro, yBasso);
        g.DrawLine(simbolo, xCentro - delta, yBasso - delta, xCentro, yBasso);
        g.DrawLine(simbolo, xCentro + delta, yBasso - delta, xCentro, yBasso);
    }
}
