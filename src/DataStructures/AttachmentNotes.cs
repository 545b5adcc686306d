namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// A note kept with an attachment. NoteType is "Internal" or "External"; internal notes are
    /// stored encrypted.
    /// </summary>
    public class AttachmentNotes
    {
        private string _NoteType = string.Empty;
        public string NoteType { get { return _NoteType; } set { _NoteType = value; } }

        private string _Note = string.Empty;
        public string Note { get { return _Note; } set { _Note = value; } }

        private string _Memo = string.Empty;
        public string Memo { get { return _Memo; } set { _Memo = value; } }
    }
}
