// Stand-in for the maker's Belveza.Runtime.InteropServices.MAPI.MAPIMessage: an e-mail message
// read from a file for the e-mail preview. .eml files are read with MimeKit; Outlook .msg files
// (compound files) with OpenMcdf, taking the message properties from their property streams.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using MimeKit;
using OpenMcdf;

namespace Belveza.Runtime.InteropServices.MAPI
{
    public class MAPIMessage
    {
        public MAPIMessage(string fileName)
        {
            FileName = fileName;
            if (string.Equals(Path.GetExtension(fileName), ".msg", StringComparison.OrdinalIgnoreCase))
                ReadMsg(fileName);
            else
                ReadMime(fileName);
        }

        public string FileName { get; private set; }
        public string Subject { get; private set; }
        public string From { get; private set; }
        public string To { get; private set; }
        public string Cc { get; private set; }
        public DateTime? Date { get; private set; }
        public string Body { get; private set; }
        public string HtmlBody { get; private set; }
        public List<string> AttachmentNames { get; private set; } = new List<string>();

        private void ReadMime(string fileName)
        {
            MimeMessage message = MimeMessage.Load(fileName);
            Subject = message.Subject;
            From = message.From.ToString();
            To = message.To.ToString();
            Cc = message.Cc.ToString();
            Date = message.Date == DateTimeOffset.MinValue ? (DateTime?)null : message.Date.LocalDateTime;
            Body = message.TextBody;
            HtmlBody = message.HtmlBody;
            AttachmentNames = message.Attachments.Select(a => a.ContentDisposition?.FileName ?? a.ContentType.Name).ToList();
        }

        private void ReadMsg(string fileName)
        {
            using (RootStorage root = RootStorage.OpenRead(fileName, StorageModeFlags.None))
            {
                Subject = ReadString(root, "0037");
                string senderName = ReadString(root, "0C1A");
                string senderAddress = ReadString(root, "5D01") ?? ReadString(root, "0C1F");
                From = string.IsNullOrEmpty(senderAddress) || senderAddress == senderName ? senderName : senderName + " <" + senderAddress + ">";
                To = ReadString(root, "0E04");
                Cc = ReadString(root, "0E03");
                Body = ReadString(root, "1000");
                byte[] html = ReadBytes(root, "__substg1.0_10130102");
                HtmlBody = html != null ? Encoding.UTF8.GetString(html) : ReadString(root, "1013");
                Date = ReadTime(root, 0x0039) ?? ReadTime(root, 0x0E06);
                foreach (EntryInfo entry in root.EnumerateEntries().Where(e => e.Name.StartsWith("__attach_version1.0_", StringComparison.Ordinal)))
                {
                    Storage attachment = root.OpenStorage(entry.Name);
                    AttachmentNames.Add(ReadString(attachment, "3707") ?? ReadString(attachment, "3704"));
                }
            }
        }

        /// <summary>A string property (Unicode, else 8-bit) by its property id.</summary>
        private static string ReadString(Storage storage, string propertyId)
        {
            byte[] unicode = ReadBytes(storage, "__substg1.0_" + propertyId + "001F");
            if (unicode != null)
                return Encoding.Unicode.GetString(unicode).TrimEnd('\0');
            byte[] ansi = ReadBytes(storage, "__substg1.0_" + propertyId + "001E");
            return ansi != null ? Encoding.Default.GetString(ansi).TrimEnd('\0') : null;
        }

        private static byte[] ReadBytes(Storage storage, string streamName)
        {
            CfbStream stream;
            if (!storage.TryOpenStream(streamName, out stream))
                return null;
            using (stream)
            using (var ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                return ms.ToArray();
            }
        }

        /// <summary>A time property from the message's property stream (32 bytes header, 16 bytes per property).</summary>
        private static DateTime? ReadTime(Storage root, int propertyId)
        {
            byte[] properties = ReadBytes(root, "__properties_version1.0");
            for (int offset = 32; properties != null && offset + 16 <= properties.Length; offset += 16)
            {
                uint tag = BitConverter.ToUInt32(properties, offset);
                if ((tag & 0xFFFF) == 0x0040 && (tag >> 16) == propertyId)
                    return DateTime.FromFileTimeUtc(BitConverter.ToInt64(properties, offset + 8)).ToLocalTime();
            }
            return null;
        }
    }
}
