// Plain stand-in for Unity's API (no engine, no rendering): the text enums and MissingReferenceException.
namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight
    }

    public enum FontStyle
    {
        Normal, Bold, Italic, BoldAndItalic
    }

    public class MissingReferenceException : System.Exception
    {
    }
}
