/*
 * Declares a contract for drawing a protocol version into a bitmap.
 */
using System.Drawing;

namespace Pelmemex.C1.ProtocolGen.ScriptGenerator
{
	public interface IProtocolImageGenerator
	{
		Bitmap GetBitmap(C1ProtocolVersion version, Size bitmapSize);
	}
}
