/*
 * Declares delegate types for reading or writing one value: getters take no arguments and return a
 * font, color, string or float, while setters take one value and return nothing.
 */
using System.Drawing;

namespace FormatDefinition.Utility
{
    public delegate Font GetFontCallBack();
    public delegate void SetBoolValueCallBack(bool b);
    public delegate void SetColorCallBack(Color c);
    public delegate void SetIntValueCallBack(int i);
    public delegate string GetStringValueCallBack();
    public delegate void SetStringValueCallBack(string s);

    public delegate Color GetColorCallBack();
    public delegate float GetFloatValueCallBack();
}
