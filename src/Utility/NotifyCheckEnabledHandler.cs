using System.Windows.Forms;


namespace FormatDefinition.Utility
{
/// <summary>
/// Callbacks that supply a color or a float value when asked.
/// </summary>
public delegate System.Drawing.Color GetColorCallBack(); 
public delegate float GetFloatValueCallBack();
}
