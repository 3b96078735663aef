// Stand-in for the EWS Managed API: folder and item ids, and the alternate (hex entry) form of public folder ids.
using System;
using System.Text;

namespace Microsoft.Exchange.WebServices.Data
{
    public class FolderId
    {
        public FolderId(string uniqueId)
        {
            UniqueId = uniqueId;
        }

        public FolderId(WellKnownFolderName folderName)
        {
            FolderName = folderName;
        }

        /// <summary>A well-known folder of the given mailbox; an empty mailbox means the service's own.</summary>
        public FolderId(WellKnownFolderName folderName, string mailbox)
        {
            FolderName = folderName;
            Mailbox = mailbox;
        }

        public string UniqueId { get; }
        public WellKnownFolderName? FolderName { get; }
        internal string Mailbox { get; }

        public override bool Equals(object obj)
        {
            var other = obj as FolderId;
            if (other == null)
                return false;
            if (UniqueId != null || other.UniqueId != null)
                return UniqueId == other.UniqueId;
            return FolderName == other.FolderName && string.Equals(Mailbox ?? "", other.Mailbox ?? "", StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return UniqueId != null ? UniqueId.GetHashCode() : (FolderName?.GetHashCode() ?? 0);
        }

        public override string ToString()
        {
            return UniqueId ?? FolderName.ToString();
        }
    }

    public class ItemId
    {
        public ItemId(string uniqueId)
        {
            UniqueId = uniqueId;
        }

        public string UniqueId { get; }
    }

    public abstract class AlternateIdBase
    {
        public IdFormat Format { get; set; }
    }

    public class AlternatePublicFolderId : AlternateIdBase
    {
        public string FolderId { get; set; }
    }

    /// <summary>The hex entry id of a folder is the hex form of the UTF-8 bytes of its EWS id.</summary>
    internal static class IdCodec
    {
        public static string ToHex(string id)
        {
            var hex = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(id ?? ""))
                hex.Append(b.ToString("X2"));
            return hex.ToString();
        }

        public static string FromHex(string hex)
        {
            hex = (hex ?? "").Trim();
            if (hex.Length == 0 || hex.Length % 2 != 0)
                return null;
            var bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                if (!byte.TryParse(hex.Substring(2 * i, 2), System.Globalization.NumberStyles.HexNumber, null, out bytes[i]))
                    return null;
            }
            return Encoding.UTF8.GetString(bytes);
        }
    }
}
