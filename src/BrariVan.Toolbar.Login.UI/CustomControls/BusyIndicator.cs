/*
 * A WPF control with no logic of its own: it exposes a message, the message's dock placement and
 * an indicator size as dependency properties for its default style to bind.
 */
using System.Windows;
using System.Windows.Controls;

namespace BrariVan.Toolbar.Login.UI.CustomControls;

public class BusyIndicator : Control
{
    public static readonly DependencyProperty MessageProperty = DependencyProperty.Register(nameof(Message), typeof(string), typeof(BusyIndicator), new PropertyMetadata(null));

    public static readonly DependencyProperty MessagePlacementProperty = DependencyProperty.Register(nameof(MessagePlacement), typeof(Dock), typeof(BusyIndicator), new PropertyMetadata(Dock.Bottom));

    /// <summary>
    /// Written 20D because the default must be a double; an int literal fails registration.
    /// </summary>
    public static readonly DependencyProperty IndicatorSizeProperty = DependencyProperty.Register(nameof(IndicatorSize), typeof(double), typeof(BusyIndicator), new PropertyMetadata(20D));


    public string Message
    {
        get { return (string)GetValue(MessageProperty); }
        set { SetValue(MessageProperty, value); }
    }

    public Dock MessagePlacement
    {
        get { return (Dock)GetValue(MessagePlacementProperty); }
        set { SetValue(MessagePlacementProperty, value); }
    }

    public double IndicatorSize
    {
        get { return (double)GetValue(IndicatorSizeProperty); }
        set { SetValue(IndicatorSizeProperty, value); }
    }

    /// <summary>
    /// Keys the default style to this type, so WPF applies its own theme style instead of
    /// Control's.
    /// </summary>
    static BusyIndicator()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(BusyIndicator), new FrameworkPropertyMetadata(typeof(BusyIndicator)));
    }
}
