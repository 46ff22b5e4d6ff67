// Stand-in for the Azure.Communication.Email package: only the members RenveFen calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Azure.Communication.Email
{
    /// <summary>An email address with an optional display name.</summary>
    public struct EmailAddress
    {
        public EmailAddress(string address, string displayName = null)
        {
            if (string.IsNullOrWhiteSpace(address)) throw new ArgumentException("An email address is required.", nameof(address));
            Address = address;
            DisplayName = displayName;
        }

        public string Address { get; }
        public string DisplayName { get; }
    }

    /// <summary>The To, CC and BCC recipients of a message.</summary>
    public class EmailRecipients
    {
        public EmailRecipients(IEnumerable<EmailAddress> to = null, IEnumerable<EmailAddress> cc = null, IEnumerable<EmailAddress> bcc = null)
        {
            To = (to ?? Enumerable.Empty<EmailAddress>()).ToList();
            CC = (cc ?? Enumerable.Empty<EmailAddress>()).ToList();
            BCC = (bcc ?? Enumerable.Empty<EmailAddress>()).ToList();
        }

        public IList<EmailAddress> To { get; }
        public IList<EmailAddress> CC { get; }
        public IList<EmailAddress> BCC { get; }
    }

    /// <summary>Subject and body of a message.</summary>
    public class EmailContent
    {
        public EmailContent(string subject)
        {
            Subject = subject ?? throw new ArgumentNullException(nameof(subject));
        }

        public string Subject { get; }
        public string PlainText { get; set; }
        public string Html { get; set; }
    }

    /// <summary>A message to send: sender address, recipients and content.</summary>
    public class EmailMessage
    {
        public EmailMessage(string senderAddress, EmailRecipients recipients, EmailContent content)
        {
            SenderAddress = senderAddress ?? throw new ArgumentNullException(nameof(senderAddress));
            Recipients = recipients ?? throw new ArgumentNullException(nameof(recipients));
            Content = content ?? throw new ArgumentNullException(nameof(content));
        }

        public string SenderAddress { get; }
        public EmailRecipients Recipients { get; }
        public EmailContent Content { get; }
    }

    /// <summary>Status of a send operation, compared by its text without regard to case.</summary>
    public readonly struct EmailSendStatus : IEquatable<EmailSendStatus>
    {
        private readonly string _value;

        public EmailSendStatus(string value)
        {
            _value = value ?? throw new ArgumentNullException(nameof(value));
        }

        public static EmailSendStatus NotStarted { get; } = new EmailSendStatus("NotStarted");
        public static EmailSendStatus Running { get; } = new EmailSendStatus("Running");
        public static EmailSendStatus Succeeded { get; } = new EmailSendStatus("Succeeded");
        public static EmailSendStatus Failed { get; } = new EmailSendStatus("Failed");
        public static EmailSendStatus Canceled { get; } = new EmailSendStatus("Canceled");

        public static bool operator ==(EmailSendStatus left, EmailSendStatus right) => left.Equals(right);
        public static bool operator !=(EmailSendStatus left, EmailSendStatus right) => !left.Equals(right);

        public bool Equals(EmailSendStatus other) => string.Equals(_value, other._value, StringComparison.InvariantCultureIgnoreCase);
        public override bool Equals(object obj) => obj is EmailSendStatus other && Equals(other);
        public override int GetHashCode() => _value?.ToUpperInvariant().GetHashCode() ?? 0;
        public override string ToString() => _value;
    }

    /// <summary>The outcome of a send operation.</summary>
    public class EmailSendResult
    {
        public EmailSendResult(string id, EmailSendStatus status)
        {
            Id = id;
            Status = status;
        }

        public string Id { get; }
        public EmailSendStatus Status { get; }
    }
}
