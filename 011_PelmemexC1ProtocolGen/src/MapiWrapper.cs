using System.Collections.Generic;
using System.Windows.Forms;

namespace Pelmemex.C1.ProtocolGen
{
	/// <summary>
	/// Stands in for the mail hand-off to a host mail program (Simple MAPI), which is not
	/// available here: it collects the message and tells the user it cannot send it, naming the
	/// recipient and the files to attach by hand.
	/// </summary>
	public class MapiWrapper
	{
		private readonly List<string> attachments = new List<string>();
		private readonly List<string> recipients = new List<string>();

		public void AddAttachment(string path)
		{
			attachments.Add(path);
		}

		public void AddRecipientTo(string address)
		{
			recipients.Add(address);
		}

		public void SendMailPopup(string subject, string body)
		{
			string text = string.Format(
				"No mail program is connected, so this message cannot be sent from here.\n\nPlease send it yourself.\nTo: {0}\nSubject: {1}\nAttach: {2}\n\n{3}",
				string.Join("; ", recipients), subject, string.Join("; ", attachments), body);
			MessageBox.Show(text, "Send mail", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}
	}
}
