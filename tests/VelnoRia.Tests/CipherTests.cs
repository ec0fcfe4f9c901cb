/*
 * Round-trips text with non-ASCII characters through each cipher scheme, checking that the file on
 * disk differs from the text yet reads back unchanged.
 */
using System.IO;
using Pelmemex.VelnoRia.Common;
using Xunit;

public class CipherTests
{
    [Theory]
    [InlineData(Cipher.Scheme.TopazScheme)]
    [InlineData(Cipher.Scheme.VelnoriaScheme)]
    public void EncodedFileReadsBackTheTextWritten(Cipher.Scheme scheme)
    {
        string text = "def main():\r\n    settemp(95.0, True)  # é 中 鳥\r\n" + new string('x', 300);
        string path = Path.GetTempFileName();

        Cipher.WriteEncodedFile(text, path, scheme);

        Assert.NotEqual(text, File.ReadAllText(path));
        Assert.Equal(text, Cipher.ReadEncodedFile(path, scheme));
    }
}
