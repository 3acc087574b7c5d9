using System.Drawing;
using BrariVan.Shell.Core.Modularity;

namespace GarlaTro.Magneto.UI;

/// <summary>
/// Represents a request to launch a new ribbon window by an external process via an out-of-process
/// ribbon window service.
/// </summary>
public class NewRibbonWindowLaunchContextRequestDto {
    /// <summary>
    /// Holds where the new window should appear and which button asked for it, so the receiver can
    /// place the window next to that button.
    /// </summary>
    public NewRibbonWindowLaunchContextRequestDto(Rectangle windowRectanglePosition, Rectangle buttonRectanglePosition, IUiComponent uiComponent) {
        WindowRectanglePosition = windowRectanglePosition;
        ButtonRectanglePosition = buttonRectanglePosition;
        UiComponent = uiComponent;
    }

    /// <summary>
    /// The setters are private, so these values cannot change after construction.
    /// </summary>
    public Rectangle WindowRectanglePosition { get; private set; }

    public Rectangle ButtonRectanglePosition { get; private set; }

    public IUiComponent UiComponent { get; private set; }
}
