/*
 * Holds one territory record linking a distributor key and account number to a company name and a
 * territory key and name. Each of its six fields is text that starts as an empty string and has a
 * plain get and set with no checks.
 */
using System.Windows;

namespace PurchaseManager.DataStructures
{
  public class TerritoryType
  {
    #region Fields
    /// <summary>
    /// ID is stored as a string, so it is compared as text, not as a number.
    /// </summary>
    private string _ID = string.Empty;
    private string _DistKey = string.Empty;
    private string _AccountNum = string.Empty;
    private string _Company_Name = string.Empty;
    private string _TerritoryKey = string.Empty;
    private string _TerritoryName = string.Empty;
    #endregion Fields
 
    #region Properties
    public string ID
    {
      get { return _ID; }
      set { _ID = value; }
    }
 
    public string DistKey
    {
      get { return _DistKey; }
      set { _DistKey = value; }
    }
 
    public string AccountNum
    {
      get { return _AccountNum; }
      set { _AccountNum = value; }
    }
 
    public string Company_Name
    {
      get { return _Company_Name; }
      set { _Company_Name = value; }
    }
 
    public string TerritoryKey
    {
      get { return _TerritoryKey; }
      set { _TerritoryKey = value; }
    }

    public string TerritoryName
    {
      get { return _TerritoryName; }
      set { _TerritoryName = value; }
    }
    #endregion Properties
  }
}
