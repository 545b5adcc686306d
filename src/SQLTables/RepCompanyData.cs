/*
 * Holds a company's name, abbreviation, mailing address and logo as eight string properties, all
 * starting empty and set without validation.
 */
namespace SQLTables
{
    /// <summary>
    /// Name, address and logo of a rep (distributor) company.
    /// </summary>
    public class RepCompanyData
    {
        #region Private Members

        private string _CompanyName = string.Empty;
        /// <summary>
        /// CompanyAbbrev is kept beside CompanyName; nothing here derives one from the other or
        /// checks that they match.
        /// </summary>
        private string _CompanyAbbrev = string.Empty;
        /// <summary>
        /// CompanyAddress is a single text field, unlike the two address lines of an install
        /// record.
        /// </summary>
        private string _CompanyAddress = string.Empty;
        private string _CompanyCity = string.Empty;
        private string _CompanyState = string.Empty;
        private string _CompanyZip = string.Empty;
        private string _CompanyCountry = string.Empty;
        /// <summary>
        /// CompanyLogo is a string that this class never loads, checks or decodes, so its content
        /// is up to the code that sets it.
        /// </summary>
        private string _CompanyLogo = string.Empty;

        #endregion

        #region Public Properties

        public string CompanyName
        {
            get { return _CompanyName; }
            set { _CompanyName = value; }
        }

        public string CompanyAbbrev
        {
            get { return _CompanyAbbrev; }
            set { _CompanyAbbrev = value; }
        }

        public string CompanyAddress
        {
            get { return _CompanyAddress; }
            set { _CompanyAddress = value; }
        }

        public string CompanyCity
        {
            get { return _CompanyCity; }
            set { _CompanyCity = value; }
        }

        public string CompanyState
        {
            get { return _CompanyState; }
            set { _CompanyState = value; }
        }

        public string CompanyZip
        {
            get { return _CompanyZip; }
            set { _CompanyZip = value; }
        }

        public string CompanyCountry
        {
            get { return _CompanyCountry; }
            set { _CompanyCountry = value; }
        }

        public string CompanyLogo
        {
            get { return _CompanyLogo; }
            set { _CompanyLogo = value; }
        }

        #endregion
    }
}
