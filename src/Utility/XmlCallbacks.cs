using System.Drawing;

namespace FormatDefinition.Utility
{
    /// <summary>
    /// Getter and setter delegates let callers read or change a value without knowing its storage.
    /// </summary>
    public delegate Font GetFontCallBack();
    public delegate void SetBoolValueCallBack(bool b);
    public delegate void SetColorCallBack(Color c);
    public delegate void SetIntValueCallBack(int i);
    public delegate string GetSringValueCallBack();
    public delegate void SetStringValueCallBack(string s);
}
