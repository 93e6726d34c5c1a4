using UnityEngine;

/// <summary>
/// Configures a window's view, on the window's GameObject. StaticConfigure runs once the window is loaded;
/// DynamicConfigure runs each time it is shown or reconfigured, with the configuration it was given (null when
/// it never got one).
/// </summary>
public abstract class WindowViewConfigurator : MonoBehaviour
{
    public Window Window { get; internal set; }

    public WindowViewConfiguration Configuration { get; private set; }

    internal void Configure(WindowViewConfiguration configuration)
    {
        Configuration = configuration;
        DynamicConfigure(configuration);
    }

    protected virtual void DynamicConfigure(WindowViewConfiguration configuration)
    {
    }

    protected internal virtual void StaticConfigure()
    {
    }
}
