namespace PurchaseManager.UI
{
    /// <summary>
    /// Design service names as the proposals store them, and the form types that
    /// DesignServicesForm2 opens for them.
    /// </summary>
    internal static class Constants
    {
        public const string ProposalRequest = "Proposal Request";
        public const string PosterRequest = "Poster Request";
        public const string GraphicsRequest = "Graphics Request";
        public const string Proposal = "Proposal";
        public const string Graphics = "Graphics";
        public const string AuditRelock = "AuditRelock";
    }
}
