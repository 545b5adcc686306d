/*
 * Carries a queued email as text fields and turns its packed recipient strings into structured
 * lists when they are read. Recipients are stored in ToData, CCData and BCCData as comma-separated
 * "Name|Email" entries. The ToList, CCList and BCCList getters parse those strings again on every
 * read, and ToDataString, CCDataString and BCCDataString rebuild "Name|Email" strings from the
 * parsed lists. Because parsing happens at read time, the packed strings are the only lasting
 * source of recipients, and edits made to a returned list are lost on the next read.
 */
using System.Collections.Generic;
using System.Linq;

namespace PurchaseManager.DataStructures
{
    public class EmailComposerData
    {
        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }
        public string EmailID
        {
            get { return _EmailID; }
            set { _EmailID = value; }
        }
        public string Username
        {
            get { return _Username; }
            set { _Username = value; }
        }
        public string AppName
        {
            get { return _AppName; }
            set { _AppName = value; }
        }
        /// <summary>
        /// Parses ToData into recipients. If it contains a comma, each comma-separated entry is
        /// split on '|' and its first two parts, trimmed, become Name and Email; for example,
        /// "N1|E1, N2|E2" yields two recipients, and the second one's " N2" is trimmed to "N2". If
        /// there is no comma but there is a '|', the whole string yields one recipient. Otherwise,
        /// including the empty default, the result is an empty list.
        /// </summary>
        public List<RecipientType> ToList
        {
            get
            {
                if (ToData.Trim().Contains(",") == true)
                {
                    _ToList = new List<RecipientType>();
                    // Every entry must contain a '|': an entry with none, such as the empty one
                    // after a trailing comma, splits into a single part, and reading index 1 then
                    // throws ArgumentOutOfRangeException.
                    List<string> toEmails = ToData.Trim().Split(',').ToList();
                    int count = 0;
                    foreach (string s in toEmails)
                    {
                        List<string> toData = s.Split('|').ToList();
                        _ToList.Add(new RecipientType()
                        {
                            Name = toData[0].Trim(),
                            Email = toData[1].Trim()
                        });

                        count++;
                    }

                    return _ToList;
                }
                else if (ToData.Trim().Contains("|") == true)
                {
                    // Parts after the second '|' are ignored, so "N|E|x" still yields Name "N" and
                    // Email "E".
                    List<string> toData = ToData.Split('|').ToList();
                    _ToList = new List<RecipientType>()
                    {
                        new RecipientType()
                        {
                            Name = toData[0].Trim(),
                            Email = toData[1].Trim()
                        }
                    };

                    return _ToList;
                }
                else return new List<RecipientType>();
            }
        }
        /// <summary>
        /// Holds the packed To recipients. The setter stores the value as given, and a null here
        /// makes the ToList and ToDataString getters throw when they call Trim.
        /// </summary>
        public string ToData
        {
            get { return _ToData; }
            set { _ToData = value; }
        }
        /// <summary>
        /// Rebuilds one "Name|Email" string per parsed To recipient, so whitespace removed by
        /// parsing does not come back; "N1|E1, N2|E2" becomes "N1|E1" and "N2|E2".
        /// </summary>
        public List<string> ToDataString
        {
            get
            {
                _ToDataString = new List<string>();
                foreach (RecipientType rt in ToList)
                {
                    _ToDataString.Add($"{rt.Name}|{rt.Email}");
                }

                return _ToDataString;
            }
        }
        /// <summary>
        /// Parses CCData with the same comma and '|' rules as ToList, including the rule that each
        /// comma-separated entry must contain a '|'.
        /// </summary>
        public List<RecipientType> CCList
        {
            get
            {
                if (CCData.Trim().Contains(",") == true)
                {
                    _CCList = new List<RecipientType>();
                    List<string> ccEmails = CCData.Trim().Split(',').ToList();
                    int count = 0;
                    foreach (string s in ccEmails)
                    {
                        List<string> ccData = s.Split('|').ToList();
                        _CCList.Add(new RecipientType()
                        {
                            Name = ccData[0].Trim(),
                            Email = ccData[1].Trim()
                        });

                        count++;
                    }

                    return _CCList;
                }
                else if (CCData.Trim().Contains("|") == true)
                {
                    List<string> ccData = CCData.Split('|').ToList();
                    _CCList = new List<RecipientType>()
                    {
                        new RecipientType()
                        {
                            Name = ccData[0].Trim(),
                            Email = ccData[1].Trim()
                        }
                    };

                    return _CCList;
                }
                else return new List<RecipientType>();
            }
        }
        public string CCData
        {
            get { return _CCData; }
            set { _CCData = value; }
        }
        /// <summary>
        /// Rebuilds "Name|Email" strings from CCList, one per CC recipient.
        /// </summary>
        public List<string> CCDataString
        {
            get
            {
                _CCDataString = new List<string>();
                foreach (RecipientType rt in CCList)
                {
                    _CCDataString.Add($"{rt.Name}|{rt.Email}");
                }

                return _CCDataString;
            }
        }
        /// <summary>
        /// Parses BCCData with the same rules as ToList; a string with neither ',' nor '|', such as
        /// a bare address, yields no recipients rather than an error.
        /// </summary>
        public List<RecipientType> BCCList
        {
            get
            {
                if (BCCData.Trim().Contains(",") == true)
                {
                    _BCCList = new List<RecipientType>();
                    List<string> bccEmails = BCCData.Trim().Split(',').ToList();
                    int count = 0;
                    foreach (string s in bccEmails)
                    {
                        List<string> bccData = s.Split('|').ToList();
                        _BCCList.Add(new RecipientType()
                        {
                            Name = bccData[0].Trim(),
                            Email = bccData[1].Trim()
                        });

                        count++;
                    }

                    return _BCCList;
                }
                else if (BCCData.Trim().Contains("|") == true)
                {
                    List<string> bccData = BCCData.Split('|').ToList();
                    _BCCList = new List<RecipientType>()
                    {
                        new RecipientType()
                        {
                            Name = bccData[0].Trim(),
                            Email = bccData[1].Trim()
                        }
                    };

                    return _BCCList;
                }
                else return new List<RecipientType>();
            }
        }
        public string BCCData
        {
            get { return _BCCData; }
            set { _BCCData = value; }
        }
        /// <summary>
        /// Rebuilds "Name|Email" strings from BCCList, one per BCC recipient.
        /// </summary>
        public List<string> BCCDataString
        {
            get
            {
                _BCCDataString = new List<string>();
                foreach (RecipientType rt in BCCList)
                {
                    _BCCDataString.Add($"{rt.Name}|{rt.Email}");
                }

                return _BCCDataString;
            }
        }
        public string Subject
        {
            get { return _Subject; }
            set { _Subject = value; }
        }
        public string Message
        {
            get { return _Message; }
            set { _Message = value; }
        }
        /// <summary>
        /// Both timestamps are plain strings, and no format is parsed or checked here.
        /// </summary>
        public string CueTimestamp
        {
            get { return _CueTimestamp; }
            set { _CueTimestamp = value; }
        }
        public string SMTPTimestamp
        {
            get { return _SMTPTimestamp; }
            set { _SMTPTimestamp = value; }
        }
        /// <summary>
        /// Returns the stored list itself, so a caller that adds attachments changes this object's
        /// list directly.
        /// </summary>
        public List<AttachmentData> Attachments
        {
            get { return _Attachments; }
            set { _Attachments = value; }
        }

        private int _ID = -1;
        private string _EmailID = string.Empty;
        private string _Username = string.Empty;
        private string _AppName = string.Empty;
        /// <summary>
        /// The list-valued fields serve only as storage for the getters above, which overwrite or
        /// bypass them on every read, so their initial values are never returned.
        /// </summary>
        private List<RecipientType> _ToList = new List<RecipientType>();
        private string _ToData = string.Empty;
        private List<string> _ToDataString = new List<string>();
        private List<RecipientType> _CCList = new List<RecipientType>();
        private string _CCData = string.Empty;
        private List<string> _CCDataString = new List<string>();
        private List<RecipientType> _BCCList = new List<RecipientType>();
        private string _BCCData = string.Empty;
        private List<string> _BCCDataString = new List<string>();
        private string _Subject = string.Empty;
        private string _Message = string.Empty;
        private string _CueTimestamp = string.Empty;
        private string _SMTPTimestamp = string.Empty;
        private List<AttachmentData> _Attachments = new List<AttachmentData>();
    }
}
