/*
 * Converts an Outlook .msg file into an .eml file. The file is read through MAPIMessage, and its
 * subject, sender, To and Cc recipients, date and both bodies are copied into a MimeKit message,
 * which is then written to the .eml path. Address strings go through addAddresses, which falls
 * back to name-only mailboxes when MimeKit cannot parse them.
 */
using System;
using Belveza.Runtime.InteropServices.MAPI;
using MimeKit;

namespace ECMCommander.UI
{
    /// <summary>
    /// Converts an Outlook message (.msg) into an Internet message (.eml): header, text and HTML text.
    /// </summary>
    internal static class MailConverter
    {
        public static void MsgToEml(string msgFile, string emlFile)
        {
            MAPIMessage msg = new MAPIMessage(msgFile);
            MimeMessage mime = new MimeMessage();
            mime.Subject = msg.Subject ?? string.Empty;
            addAddresses(mime.From, msg.From);
            addAddresses(mime.To, msg.To);
            addAddresses(mime.Cc, msg.Cc);
            if (msg.Date.HasValue)
                mime.Date = new DateTimeOffset(msg.Date.Value);
            BodyBuilder body = new BodyBuilder { TextBody = msg.Body, HtmlBody = msg.HtmlBody };
            // With both bodies set, BodyBuilder produces a multipart/alternative; with only one, a
            // single part.
            mime.Body = body.ToMessageBody();
            mime.WriteTo(emlFile);
        }

        private static void addAddresses(InternetAddressList list, string addresses)
        {
            if (string.IsNullOrWhiteSpace(addresses))
                return;
            InternetAddressList parsed;
            // If parsing fails, each non-blank piece between semicolons becomes a mailbox with
            // that display name and an empty address, e.g. "Sales; Support" gives two mailboxes.
            if (InternetAddressList.TryParse(addresses, out parsed))
                list.AddRange(parsed);
            else
                foreach (string name in addresses.Split(';'))
                    if (!string.IsNullOrWhiteSpace(name))
                        list.Add(new MailboxAddress(name.Trim(), string.Empty));
        }
    }
}
