/*
 * Turns bytes written to a stream into text in a WPF console box. Write decodes the bytes with one
 * shared UTF-8 decoder and posts the text to the box's dispatcher, so callers on any thread never
 * touch the box directly.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Controls;

namespace Gen2Controller
{
    /// <summary>
    /// Write-only stream (UTF-8) that appends what is written to the IDE console text box, on the
    /// box's own thread. While IsEnabled is false, writes are dropped.
    /// </summary>
    public class ConsoleOutputStream : Stream
    {
        private readonly TextBox textBox;
        /// <summary>
        /// The decoder keeps state between writes: a multibyte character split across two writes,
        /// say two bytes then one, yields nothing the first time and the whole character the
        /// second.
        /// </summary>
        private readonly Decoder decoder = Encoding.UTF8.GetDecoder();

        public ConsoleOutputStream(TextBox textBox)
        {
            this.textBox = textBox;
            IsEnabled = true;
        }

        public bool IsEnabled { get; set; }

        public override bool CanRead { get { return false; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return true; } }
        public override long Length { get { throw new NotSupportedException(); } }
        public override long Position
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (!IsEnabled)
                return;
            string text;
            // The lock stops concurrent writers from interleaving their bytes in the decoder's
            // carried-over state.
            lock (decoder)
            {
                char[] chars = new char[decoder.GetCharCount(buffer, offset, count)];
                decoder.GetChars(buffer, offset, count, chars, 0);
                text = new string(chars);
            }
            if (text.Length == 0)
                return;
            // BeginInvoke queues the append without waiting, so Write returns before the box
            // updates.
            textBox.Dispatcher.BeginInvoke(new Action(() =>
            {
                textBox.AppendText(text);
                textBox.ScrollToEnd();
            }));
        }

        /// <summary>
        /// Nothing is buffered here, because each Write has already queued its text.
        /// </summary>
        public override void Flush() { }
        public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
        public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
        public override void SetLength(long value) { throw new NotSupportedException(); }
    }
}
