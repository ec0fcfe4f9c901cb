/*
 * Declares a contract for drawing a single protocol script into a bitmap.
 */
using System.Drawing;

namespace Pelmemex.C1.ProtocolGen.ScriptGenerator
{
	public interface IScriptImageGenerator
	{
		Bitmap GetBitmap(C1ProtocolScript script, Size bitmapSize);
	}
}
