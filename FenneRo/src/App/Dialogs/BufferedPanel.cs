/*
 * A double-buffered drawing panel that takes the place of a designer panel inside its background
 * panel: same bounds, anchors, colours, border and stacking order. The designer panel leaves the
 * background panel, so only this one paints and takes the mouse.
 */
using System.Windows.Forms;

namespace App.Dialogs {
    public class BufferedPanel : Panel {
        public BufferedPanel(Panel panel, Control parent) {
            this.DoubleBuffered = true;
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            this.Name = panel.Name;
            this.Bounds = panel.Bounds;
            this.Anchor = panel.Anchor;
            this.BackColor = panel.BackColor;
            this.ForeColor = panel.ForeColor;
            this.BorderStyle = panel.BorderStyle;
            this.TabIndex = panel.TabIndex;

            int index = parent.Controls.GetChildIndex(panel);
            parent.Controls.Remove(panel);
            parent.Controls.Add(this);
            parent.Controls.SetChildIndex(this, index);
        }
    }
}
