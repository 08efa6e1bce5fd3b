/*
 * Checks that setting the hosted NumericUpDown's value raises the item's own ValueChanged event,
 * with the item as sender.
 */
using System.Windows.Forms;
using Civ4EditorControls;
using Xunit;

namespace Civ4Editor.Tests
{
	public class ToolStripNumericUpDownItemTest
	{
		[Fact]
		public void ChangingTheSpinnerRaisesTheItemsValueChanged()
		{
			ToolStripNumericUpDownItem item = new ToolStripNumericUpDownItem();
			new ToolStrip().Items.Add(item);
			object sender = null;
			// Sender stays null if the event never fires, so the assertion below fails.
			item.ValueChanged += (s, e) => sender = s;

			((NumericUpDown)item.Control).Value = 4;

			Assert.Same(item, sender);
		}
	}
}
