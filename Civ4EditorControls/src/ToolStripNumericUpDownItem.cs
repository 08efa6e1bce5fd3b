using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Civ4EditorControls
{
    /// <summary>
    /// Enables the hosting of a numeric up-down control in ToolStrips.
    /// </summary>
    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip | ToolStripItemDesignerAvailability.MenuStrip | ToolStripItemDesignerAvailability.ContextMenuStrip)]
    public class ToolStripNumericUpDownItem : ToolStripControlHost
    {
        /// <summary>
        /// Creates a new instance of the <see cref="ToolStripNumericUpDownItem"/> class.
        /// </summary>
        public ToolStripNumericUpDownItem() : base(new ToolStripNumericUpDown())
        {
        }

        /// <summary>
        /// Creates an instance of the <see cref="ToolStripNumericUpDownItem"/> class with the specified name.
        /// </summary>
        /// <param name="name">The name of the <see cref="ToolStripNumericUpDownItem"/>.</param>
        public ToolStripNumericUpDownItem(string name) : this()
        {
            Name = name;
        }

        /// <summary>
        /// Creates a new instance of the <see cref="ToolStripNumericUpDownItem"/> class.
        /// </summary>
        /// <param name="control">The control associated with the <see cref="ToolStripNumericUpDownItem"/>.</param>
        /// <exception cref="NotSupportedException">Always, since the item supplies its own control.</exception>
        public ToolStripNumericUpDownItem(Control control) : base(control)
        {
            throw new NotSupportedException("ToolStripMustSupplyItsOwnComboBox");
        }

        /// <summary>
        /// A private subtype, so that callers cannot supply the hosted control.
        /// </summary>
        private class ToolStripNumericUpDown : NumericUpDown {}

        public event EventHandler ValueChanged;

        protected virtual void OnValueChanged(EventArgs e)
        {
            if (this.ValueChanged != null)
            {
                ValueChanged(this, e);
            }
        }

        protected override void OnParentChanged(ToolStrip oldParent, ToolStrip newParent)
        {
            base.OnParentChanged(oldParent, newParent);
        }

        /// <summary>
        /// Forwards the spinner's ValueChanged to this item's event. The unsubscribe override
        /// removes the same handler, so a detached control stops raising it.
        /// </summary>
        protected override void OnSubscribeControlEvents(Control control)
        {
            base.OnSubscribeControlEvents(control);
            NumericUpDown c = control as NumericUpDown;
            if (c != null)
            {
                c.ValueChanged += new EventHandler(HandleValueChanged);
            }
        }

        protected override void OnUnsubscribeControlEvents(Control control)
        {
            base.OnUnsubscribeControlEvents(control);
            NumericUpDown c = control as NumericUpDown;
            if (c != null)
            {
                c.ValueChanged -= new EventHandler(HandleValueChanged);
            }
        }

        void HandleValueChanged(object sender, EventArgs e)
        {
            // Passes the original event args through unchanged. The sender becomes this item.
            OnValueChanged(e);
        }

    }
}
