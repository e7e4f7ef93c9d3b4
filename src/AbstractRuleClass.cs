/*
 * Default rule that refuses every action; canDo and tooltip are the state shared with subclasses.
 */
using UnityEngine;

public abstract class AbstractRule : AbstractFact, Rule
{
	protected string tooltip;

	protected bool canDo = false;
	
	virtual public bool Test_UI(string actor)
    {
        return false;
    }
	
	virtual public bool Test(string actor)
	{
		return false;
	}
}
