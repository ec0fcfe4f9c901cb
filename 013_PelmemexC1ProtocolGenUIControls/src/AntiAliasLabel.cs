/*
 * Label subclass whose paint override passes straight to the standard Label drawing.
 */
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace Pelmemex.C1.ProtocolGen.UI.Controls
{
	public class AntiAliasLabel : Label
	{
		public AntiAliasLabel()
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
		}

	}
}
