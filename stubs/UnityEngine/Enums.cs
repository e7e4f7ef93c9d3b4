// Plain stand-in for Unity's API (no engine, no rendering): the text enums and MissingReferenceException.
namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft, MiddleCenter
    }

    public enum FontStyle
    {
        Italic
    }

    public class MissingReferenceException : System.Exception
    {
    }
}
