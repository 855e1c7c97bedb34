/*
 * A self-drawn on/off switch: a pill filled blue when on, grey when off and pale grey when
 * disabled, with a white knob at the right end when on and at the left when off. A click or the
 * Space key flips Checked, and its setter repaints and raises CheckedChanged. Size follows the
 * font height and is recomputed at construction, on font change and after a DPI change. A faint
 * outline is drawn while the switch has focus.
 */
using System.ComponentModel;

namespace RinominaPdf;

public class ToggleSwitch : Control
{
    private bool _checked;

    public event EventHandler? CheckedChanged;

    [DefaultValue(false)]
    public bool Checked
    {
        get => _checked;
        set
        {
            // Assigning the current value returns early, so CheckedChanged fires only on a real
            // change.
            if (_checked == value) return;
            _checked = value;
            Invalidate();
            CheckedChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public ToggleSwitch()
    {
        SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        Cursor = Cursors.Hand;
        TabStop = true;
        AdattaDimensione();
    }

    // La grandezza dell'interruttore dipende dall'altezza del carattere: quando questo cambia
    // bisogna adattare la propria.
    protected override void OnFontChanged(EventArgs e)
    {
        base.OnFontChanged(e);
        AdattaDimensione();
    }

    private void AdattaDimensione()
    {
        var h = Font.GetHeight();
        // For example, a font height of 16 gives 40 by 21, since 16 × 2.52 = 40.32 and 16 × 1.3 =
        // 20.8.
        Size = new Size((int)Math.Round(h * 2.52), (int)Math.Round(h * 1.3));
    }

    protected override void OnDpiChangedAfterParent(EventArgs e)
    {
        base.OnDpiChangedAfterParent(e);
        AdattaDimensione();
    }

    protected override void OnClick(EventArgs e)
    {
        Checked = !Checked;
        Focus();
        base.OnClick(e);
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        if (e.KeyCode == Keys.Space)
        {
            Checked = !Checked;
            e.Handled = true;
        }
        base.OnKeyDown(e);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        var g = e.Graphics;
        g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

        // The two half-circle arcs of diameter d form the rounded ends of the capsule.
        var d = Height - 1;

        using var capsula = new System.Drawing.Drawing2D.GraphicsPath();
        capsula.AddArc(0, 0, d, d, 90, 180);
        capsula.AddArc(Width - 1 - d, 0, d, d, 270, 180);
        capsula.CloseFigure();

        {
        var sfondo = Enabled ? (Checked ? Color.FromArgb(0x00, 0x67, 0xC0) : Color.FromArgb(0xBE, 0xBE, 0xBE)) : Color.FromArgb(0xE1, 0xE1, 0xE1);
        using var pennello = new SolidBrush(sfondo);
        g.FillPath(pennello, capsula);

        // The knob keeps at least 2 pixels from the edge: at height 21, 21 / 8 is 2, so the knob
        // side is 20 − 4 = 16.
        var margine = Math.Max(2, Height / 8);
        var lato = d - margine * 2;
        var x = Checked ? Width - 1 - lato - margine : margine;
        g.FillEllipse(Brushes.White, x, margine, lato, lato);

        if (Focused)
        {
            using var penna = new Pen(Color.FromArgb(90, 0, 0, 0));
            g.DrawPath(penna, capsula);
        }
        }
    }

    protected override void OnGotFocus(EventArgs e)
    {
        Invalidate();
        base.OnGotFocus(e);
    }

    protected override void OnLostFocus(EventArgs e)
    {
        Invalidate();
        base.OnLostFocus(e);
    }

    protected override void OnEnabledChanged(EventArgs e)
    {
        Invalidate();
        base.OnEnabledChanged(e);
    }
}
