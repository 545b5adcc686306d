namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// The PlayDesigner users manager of the users administrator: as ManagePDUsersWindow, but the
    /// hardware ID stays read-only and permissions are edited without admin rights.
    /// </summary>
    public class ManagePDUsersWindow2 : ManagePDUsersWindow
    {
        public ManagePDUsersWindow2(MainWindow mw, string companyName, string userName) : base(mw, companyName, userName, false)
        {
            Title = "Administer PlayDesigner Users";
        }
    }
}
