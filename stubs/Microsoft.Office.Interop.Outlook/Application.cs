// Stand-in for Outlook's interop assembly, not Outlook: only the members 015's EmailFunctions calls.
// No Outlook runs behind it: Send and Display write the mail item as a text file (recipients,
// subject, attachment names, HTML body) into Outbox.Folder, under "Sent" or "Displayed", and copy
// the attached files beside it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlItemType { olMailItem = 0 }

    public enum OlMailRecipientType { olOriginator = 0, olTo = 1, olCC = 2, olBCC = 3 }

    public enum OlAttachmentType { olByValue = 1, olByReference = 4, olEmbeddeditem = 5, olOLE = 6 }

    public static class Outbox
    {
        /// <summary>
        /// Where mail items are written; a folder under the temp folder unless set
        /// </summary>
        public static string Folder { get; set; } = Path.Combine(Path.GetTempPath(), "OutlookStandIn");
    }

    public class Application
    {
        public object CreateItem(OlItemType itemType) => new MailItem();
    }

    public class MailItem
    {
        public string HTMLBody { get; set; } = string.Empty;
        public string Subject { get; set; }
        public Recipients Recipients { get; } = new Recipients();
        public Attachments Attachments { get; } = new Attachments();

        public void Send() => Write("Sent");

        public void Display() => Write("Displayed");

        private void Write(string kind)
        {
            string folder = Path.Combine(Outbox.Folder, kind, DateTime.Now.ToString("yyyyMMddHHmmssfff") + "-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var text = new StringBuilder();
            foreach (OlMailRecipientType type in new[] { OlMailRecipientType.olTo, OlMailRecipientType.olCC, OlMailRecipientType.olBCC })
            {
                text.AppendLine(type.ToString().Substring(2) + ": " + string.Join(";", Recipients.Names(type)));
            }
            text.AppendLine("Subject: " + Subject);
            foreach (var attachment in Attachments.Files)
            {
                text.AppendLine("Attachment: " + attachment.Key);
                File.WriteAllBytes(Path.Combine(folder, attachment.Key), attachment.Value);
            }
            text.AppendLine();
            text.Append(HTMLBody);
            File.WriteAllText(Path.Combine(folder, "MailItem.txt"), text.ToString());
        }
    }

    public class Recipients
    {
        private readonly List<Recipient> _items = new List<Recipient>();

        public Recipient Add(string name)
        {
            var recipient = new Recipient { Name = name };
            _items.Add(recipient);
            return recipient;
        }

        internal IEnumerable<string> Names(OlMailRecipientType type)
        {
            foreach (var recipient in _items)
            {
                if (recipient.Type == (int)type) { yield return recipient.Name; }
            }
        }
    }

    public class Recipient
    {
        public string Name { get; set; }
        public int Type { get; set; } = (int)OlMailRecipientType.olTo;

        public bool Resolve() => Name.Contains("@");
    }

    public class Attachments
    {
        /// <summary>
        /// Attached by value: the file's bytes are read when it is added
        /// </summary>
        internal List<KeyValuePair<string, byte[]>> Files { get; } = new List<KeyValuePair<string, byte[]>>();

        public void Add(object source, object type = null, object position = null, object displayName = null)
        {
            string path = (string)source;
            Files.Add(new KeyValuePair<string, byte[]>(Path.GetFileName(path), File.ReadAllBytes(path)));
        }
    }
}
