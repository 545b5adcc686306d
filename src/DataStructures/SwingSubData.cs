/*
 * Holds the data for one swing placement: the file it came from, its bay, two seat entries and an
 * orientation, all kept as text that starts empty. It also stores a relative point and the
 * position and angle the item started with, so those first values can be read back after it moves.
 */
using System.Windows;

namespace PurchaseManager.DataStructures
{
  public class SwingSubData
  {
    #region Fields
    private string _Filename = string.Empty;
    private string _Bay = string.Empty;
    private string _Seat1 = string.Empty;
    private string _Seat2 = string.Empty;
    private string _Orientation = string.Empty;
    /// <summary>
    /// Point is a struct, so this and RelPoint both default to (0, 0) and can never be null.
    /// </summary>
    private Point _OriginalPosition = new Point(0, 0);
    private double _OriginalAngle = 0;
    #endregion Fields
 
    #region Properties
    public string Filename
    {
      get { return _Filename; }
      set { _Filename = value; }
    }

    public string Bay
    {
      get { return _Bay; }
      set { _Bay = value; }
    }

    public string Seat1
    {
      get { return _Seat1; }
      set { _Seat1 = value; }
    }

    public string Seat2
    {
      get { return _Seat2; }
      set { _Seat2 = value; }
    }

    public string Orientation
    {
      get { return _Orientation; }
      set { _Orientation = value; }
    }
    /// <summary>
    /// RelPoint is not set anywhere here, so until assigned it reads as (0, 0).
    /// </summary>
    public Point RelPoint { get; set; }

    public Point OriginalPosition 
    {
      get { return _OriginalPosition; }
      set { _OriginalPosition = value; }
    }

    public double OriginalAngle
    {
      get { return _OriginalAngle; }
      set { _OriginalAngle = value; }
    }
    #endregion Properties
  }
}
