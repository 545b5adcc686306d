/*
 * Groups the WPF controls for one structure's option panel so they can be passed around and
 * reached as a unit. For each choice (system type, post material, age range, install type) it
 * keeps a combo box, the border around it and a stack panel. The use zone has width and length
 * text boxes sharing one border and stack, and the budget has a text box, border and stack.
 * Surfacing type, surfacing depth and color scheme have a combo box and border each but no stack
 * of their own. Color notes and the color stack close the group, and a thumbnail image is kept as
 * raw bytes.
 */
using System.Windows.Controls;

namespace PurchaseManager.DataStructures
{
  public class StructureStackData
  {
    #region Fields
    /// <summary>
    /// Every field builds a new control when the object is made, so each instance owns its own set
    /// and no property is null until a caller replaces it. Since WPF controls must be created on an
    /// STA thread, an instance has to be constructed on the UI thread.
    /// </summary>
    private ComboBox _SystemTypeCb = new ComboBox();
    private Border _SystemTypeBorder = new Border();
    private StackPanel _SystemTypeStack = new StackPanel();

    private ComboBox _PostMaterialCb = new ComboBox();
    private Border _PostMaterialBorder = new Border();
    private StackPanel _PostMaterialStack = new StackPanel();
 
    private ComboBox _AgeRangeCb = new ComboBox();
    private Border _AgeRangeBorder = new Border();
    private StackPanel _AgeRangeStack = new StackPanel();
 
    private ComboBox _InstallTypeCb = new ComboBox();
    private Border _InstallTypeBorder = new Border();
    private StackPanel _InstallTypeStack = new StackPanel();

     /// <summary>
     /// These two text boxes are the only controls here that get a Name, so they can be told apart
     /// by name at run time; the others have none.
     /// </summary>
     private TextBox _UZWidthTb = new TextBox() {
                                                Name = "UZ_WidthTb",
                                                };
    private TextBox _UZLengthTb = new TextBox()
    {
      Name = "UZ_LengthTb",
    };

    private Border _UseZoneBorder = new Border();
    private StackPanel _UseZoneStack = new StackPanel();

    /// <summary>
    /// The budget is a plain text box, so its text is not checked or converted to a number here.
    /// </summary>
    private TextBox _BudgetTb = new TextBox();
    private Border _BudgetBorder = new Border();
    private StackPanel _BudgetStack = new StackPanel();

    /// <summary>
    /// Surfacing type, surfacing depth and color scheme have borders but no stack panel of their
    /// own, unlike the choices above.
    /// </summary>
    private ComboBox _SurfacingTypeCb = new ComboBox();
    private Border _SurfacingTypeBorder = new Border();

    private ComboBox _SurfacingDepthCb = new ComboBox();
    private Border _SurfacingDepthBorder = new Border();

    private ComboBox _ColorSchemeCb = new ComboBox();
    private Border _ColorSchemeBorder = new Border();

    /// <summary>
    /// The field is called color notes, but it is exposed through the NotesTb property.
    /// </summary>
    private TextBox _ColorNotesTb = new TextBox();
    private StackPanel _ColorStack = new StackPanel();
    #endregion Fields
 
    #region Properties
    /// <summary>
    /// Every property reads or writes its backing field directly. A setter only swaps the stored
    /// control; it does not detach the old one or copy its content or handlers across.
    /// </summary>
    public System.Windows.Controls.ComboBox SystemTypeCb
    {
      get { return _SystemTypeCb; }
      set { _SystemTypeCb = value; }
    }
 
    public System.Windows.Controls.Border SystemTypeBorder
    {
      get { return _SystemTypeBorder; }
      set { _SystemTypeBorder = value; }
    }
 
    public System.Windows.Controls.StackPanel SystemTypeStack
    {
      get { return _SystemTypeStack; }
      set { _SystemTypeStack = value; }
    }
 
    public System.Windows.Controls.ComboBox PostMaterialCb
    {
      get { return _PostMaterialCb; }
      set { _PostMaterialCb = value; }
    }
 
    public System.Windows.Controls.Border PostMaterialBorder
    {
      get { return _PostMaterialBorder; }
      set { _PostMaterialBorder = value; }
    }
 
    public System.Windows.Controls.StackPanel PostMaterialStack
    {
      get { return _PostMaterialStack; }
      set { _PostMaterialStack = value; }
    }
 
    public System.Windows.Controls.ComboBox AgeRangeCb
    {
      get { return _AgeRangeCb; }
      set { _AgeRangeCb = value; }
    }
 
    public System.Windows.Controls.Border AgeRangeBorder
    {
      get { return _AgeRangeBorder; }
      set { _AgeRangeBorder = value; }
    }
 
    public System.Windows.Controls.StackPanel AgeRangeStack
    {
      get { return _AgeRangeStack; }
      set { _AgeRangeStack = value; }
    }
 
    public System.Windows.Controls.ComboBox InstallTypeCb
    {
      get { return _InstallTypeCb; }
      set { _InstallTypeCb = value; }
    }
 
    public System.Windows.Controls.Border InstallTypeBorder
    {
      get { return _InstallTypeBorder; }
      set { _InstallTypeBorder = value; }
    }
 
    public System.Windows.Controls.StackPanel InstallTypeStack
    {
      get { return _InstallTypeStack; }
      set { _InstallTypeStack = value; }
    }
 
    public System.Windows.Controls.TextBox UZWidthTb
    {
      get { return _UZWidthTb; }
      set { _UZWidthTb = value; }
    }
 
    public System.Windows.Controls.TextBox UZLengthTb
    {
      get { return _UZLengthTb; }
      set { _UZLengthTb = value; }
    }
 
    public System.Windows.Controls.Border UseZoneBorder
    {
      get { return _UseZoneBorder; }
      set { _UseZoneBorder = value; }
    }
 
    public System.Windows.Controls.StackPanel UseZoneStack
    {
      get { return _UseZoneStack; }
      set { _UseZoneStack = value; }
    }

    public System.Windows.Controls.TextBox BudgetTb
    {
      get { return _BudgetTb; }
      set { _BudgetTb = value; }
    }
 
    public System.Windows.Controls.Border BudgetBorder
    {
      get { return _BudgetBorder; }
      set { _BudgetBorder = value; }
    }
 
    public System.Windows.Controls.StackPanel BudgetStack
    {
      get { return _BudgetStack; }
      set { _BudgetStack = value; }
    }
 
    public System.Windows.Controls.ComboBox SurfacingTypeCb
    {
      get { return _SurfacingTypeCb; }
      set { _SurfacingTypeCb = value; }
    }
 
    public System.Windows.Controls.Border SurfacingTypeBorder
    {
      get { return _SurfacingTypeBorder; }
      set { _SurfacingTypeBorder = value; }
    }
 
    public System.Windows.Controls.ComboBox SurfacingDepthCb
    {
      get { return _SurfacingDepthCb; }
      set { _SurfacingDepthCb = value; }
    }
 
    public System.Windows.Controls.Border SurfacingDepthBorder
    {
      get { return _SurfacingDepthBorder; }
      set { _SurfacingDepthBorder = value; }
    }
 
    public System.Windows.Controls.ComboBox ColorSchemeCb
    {
      get { return _ColorSchemeCb; }
      set { _ColorSchemeCb = value; }
    }
 
    public System.Windows.Controls.Border ColorSchemeBorder
    {
      get { return _ColorSchemeBorder; }
      set { _ColorSchemeBorder = value; }
    }

    /// <summary>
    /// The property name drops the Color prefix that the backing field has.
    /// </summary>
    public System.Windows.Controls.TextBox NotesTb
    {
      get { return _ColorNotesTb; }
      set { _ColorNotesTb = value; }
    }

    public StackPanel ColorStack
    {
      get { return _ColorStack; }
      set { _ColorStack = value; }
    }

    /// <summary>
    /// Unlike the controls, the thumbnail has no initializer, so it stays null until a caller
    /// assigns image bytes.
    /// </summary>
    public byte[] ThumbnailByteArray { get; set; }
    #endregion Properties
  }
}
