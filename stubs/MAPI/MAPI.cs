// Stand-in for the MAPI mail helper (SendFileTo.MAPI, which hands a message to the Windows mail
// client through MAPI32): instead of sending, SendMailPopup writes the message it would send, with
// copies of its attachments, to a folder of its own: %MAPI_OUTBOX% if set, else <temp>/MAPI-outbox.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SendFileTo
{
    public class MAPI
    {
        readonly List<string> to = new List<string>(), cc = new List<string>(), attachments = new List<string>();

        public static string Outbox
        {
            get { return Environment.GetEnvironmentVariable("MAPI_OUTBOX") ?? Path.Combine(Path.GetTempPath(), "MAPI-outbox"); }
        }

        public bool AddRecipientTo(string email) { to.Add(email); return true; }

        public bool AddRecipientCC(string email) { cc.Add(email); return true; }

        public void AddAttachment(string strAttachmentFileName) { attachments.Add(strAttachmentFileName); }

        /// <summary>
        /// Writes the message to Outbox/&lt;time&gt;/message.txt with its attachments beside it;
        /// returns 0 as MAPI does on success.
        /// </summary>
        public int SendMailPopup(string strSubject, string strBody)
        {
            string dir = Path.Combine(Outbox, DateTime.Now.ToString("yyyyMMdd-HHmmss-fff"));
            Directory.CreateDirectory(dir);
            StringBuilder m = new StringBuilder();
            m.AppendLine("To: " + string.Join("; ", to));
            m.AppendLine("Cc: " + string.Join("; ", cc));
            m.AppendLine("Subject: " + strSubject);
            foreach (string a in attachments)
            {
                m.AppendLine("Attachment: " + Path.GetFileName(a));
                File.Copy(a, Path.Combine(dir, Path.GetFileName(a)), true);
            }
            m.AppendLine();
            m.AppendLine(strBody);
            File.WriteAllText(Path.Combine(dir, "message.txt"), m.ToString());
            return 0;
        }
    }
}
