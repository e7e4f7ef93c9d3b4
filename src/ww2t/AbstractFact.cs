using System;
using System.Xml.Serialization;

// **********************************************************   AbstractFact
public abstract class AbstractFact : Fact
{
    [XmlIgnore]
    public WW2T ww2t;
    [XmlIgnore]
    public ViewManager vM;
    [XmlIgnore]
    public InputManager iM;

    // commands are dispatched to the facts in ascending priority
    [XmlIgnore]
    public int priority;

    // called by WW2T.Add, once ww2t, vM and iM are set
    public virtual void IsInitialized()
    {
    }

    // called by WW2T.Remove
    public virtual void Remove()
    {
    }

    public bool Is(Type type)
    {
        return type.IsAssignableFrom(GetType());
    }
}
