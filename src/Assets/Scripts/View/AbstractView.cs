/*
 * Base for MonoBehaviour views: Initialize stores the ViewManager, then calls the overridable
 * IsInitialized hook, so subclasses can rely on vM being set there.
 */
using UnityEngine;

public abstract class AbstractView : MonoBehaviour, View
{
    public ViewManager vM;

    // called by ViewManager.AddView
    public void Initialize(ViewManager vM_)
    {
        vM = vM_;
        IsInitialized();
    }

    public virtual void IsInitialized()
    {
    }

    public abstract void Log(string output);

    public abstract void Log(string output, int logType);
}
