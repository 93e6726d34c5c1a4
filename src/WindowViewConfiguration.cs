using System.Collections.Generic;

/// <summary>
/// What a window is shown with: a context and the parameters its view configurator reads.
/// </summary>
public class WindowViewConfiguration
{
    public List<object> parameters;

    public WindowViewConfiguration(List<object> parameters) : this(WindowContext.None, parameters)
    {
    }

    public WindowViewConfiguration(WindowContext context, List<object> parameters)
    {
        Context = context;
        this.parameters = parameters;
    }

    public WindowContext Context { get; private set; }
}
