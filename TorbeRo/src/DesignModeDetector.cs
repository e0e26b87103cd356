using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;

public sealed class DesignModeDetector
{
    private const int FramesToSkip = 4;

    private static readonly Type DesignerHostType = typeof(IDesignerHost);

    private DesignModeDetector()
    {
    }

    /// <summary>
    /// Definitive method to know if the current process is in design
    /// mode.
    /// Replaces System.ComponentModel::DesignMode implementation.
    /// </summary>
    /// <param name="component">
    /// Component calling the method (i.e. when called from its constructor
    /// pass in 'this')
    /// </param>
    /// <returns>
    /// true if we are design time, false if we are runtime.
    /// </returns>
    public static bool IsInDesignMode(IComponent component)
    {
        if (component.Site != null)
        {
            return component.Site.DesignMode;
        }

        // Either the component does not have a site yet or the component
        // does not support this kind of design time detection.

        // Go through the call stack and check the class type at the caller
        // methods.
        var st = new StackTrace();

        for (int i = FramesToSkip, stLen = st.FrameCount - 1; i < stLen; i++)
        {
            var declaringType = st.GetFrame(i).GetMethod().DeclaringType;

            if (DesignerHostType.IsAssignableFrom(declaringType))
            {
                return true;
            }
        }

        return false;
    }
}
