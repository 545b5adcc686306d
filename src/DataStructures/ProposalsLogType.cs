/*
 * Holds one proposal's submit log as three text values; ID is text here, not an int, and all three
 * start empty, with nothing parsing or checking them.
 */
namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// The submit log of one proposal (Proposals.Log).
    /// </summary>
    public class ProposalsLogType
    {
        private string _ID = string.Empty;
        public string ID { get { return _ID; } set { _ID = value; } }

        private string _ProposalNum = string.Empty;
        public string ProposalNum { get { return _ProposalNum; } set { _ProposalNum = value; } }

        private string _SubmitLog = string.Empty;
        public string SubmitLog { get { return _SubmitLog; } set { _SubmitLog = value; } }
    }
}
