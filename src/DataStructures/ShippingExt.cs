
/*
 * Extends the Shipping record with five extra text fields, each a plain get and set over a backing
 * field that starts as an empty string, so an unset field reads as "" rather than null.
 */
namespace PurchaseManager.DataStructures
{
  public class ShippingExt : SQLTables.Shipping
  {
    private string _FQNumber = string.Empty;
    public string FQNumber
    {
      get { return _FQNumber; }
      set { _FQNumber = value; }
    }
 
    private string _FQCarrier = string.Empty;
    public string FQCarrier
    {
      get { return _FQCarrier; }
      set { _FQCarrier = value; }
    }
 
    /// <summary>
    /// Date and amount are held as raw text; nothing here parses or checks them, so any format a
    /// caller stores comes back unchanged.
    /// </summary>
    private string _FQDate = string.Empty;
    public string FQDate
    {
      get { return _FQDate; }
      set { _FQDate = value; }
    }
 
    private string _FQAmount = string.Empty;
    public string FQAmount
    {
      get { return _FQAmount; }
      set { _FQAmount = value; }
    }
 
    private string _FQNotes = string.Empty;
    public string FQNotes
    {
      get { return _FQNotes; }
      set { _FQNotes = value; }
    }
  }
}
