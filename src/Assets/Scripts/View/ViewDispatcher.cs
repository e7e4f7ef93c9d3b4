/*
 * Pairs one view with one of its public methods found by reflection, so ViewManager can later
 * invoke that method on that view with an argument array.
 */
using System.Reflection;
public class ViewDispatcher
{
    private View viewInterface;
    private MethodInfo methodInfo;

    public ViewDispatcher(View vI, MethodInfo mI)
    {
        this.viewInterface = vI;
        this.methodInfo = mI;
    }

    public View GetViewInterface()
    {
        return viewInterface;
    }

    public MethodInfo GetMethodInfo()
    {
        return methodInfo;
    }

    public void Call(object[] paras)
    {
        methodInfo.Invoke(viewInterface, paras);
    }
}
