using System;
using System.Windows;

namespace GarlaTro.Magneto.Contracts;


/// <summary>
/// Splash screen session.
/// </summary>
public interface ISplashSession
{
    /// <summary>
    /// Observable stream of events emitted during the session lifecycle.
    /// Each event implements <see cref="ISplashEvent"/> with Accept(visitor) dispatch.
    /// </summary>
    IObservable<ISplashEvent> EventsObservable { get; }
    /// <summary>
    /// Session ID.
    /// </summary>
    Guid Id { get; }

    /// <summary>
    /// Window Information.
    /// </summary>
    IWindowInfo WindowInfo { get; }

    /// <summary>
    /// Change Splash Screen position.
    /// </summary>
    /// <param name="leftTopCorner">New position.</param>
    void AdjustPosition(Point leftTopCorner);

    /// <summary>
    /// Change Splash Screen size.
    /// </summary>
    /// <param name="size">New size.</param>
    void AdjustSize(Size size);
 
    /// <summary>
    /// Change Splash Screen size and position.
    /// </summary>
    /// <param name="sizeAndPosition">New size and position.</param>
    void AdjustSizeAndPosition(Rect sizeAndPosition);

    /// <summary>
    /// Change Splash Screen window state.
    /// </summary>
    /// <param name="windowState">New window state.</param>
    void AdjustWindowState(WindowState windowState);

    /// <summary>
    /// Start of a new finite progressing stage. <see cref="IFiniteStage"/> can change current message and
    /// <see cref="IUnitProgress.Units"/>.
    /// The returned <see cref="IObserver{T}"/> instance receives progress updates and is completed with
    /// <see cref="IObserver{T}.OnCompleted"/>.
    /// </summary>
    /// <param name="stage">Progress stage info.</param>
    /// <param name="target">Progress target value.</param>
    /// <returns>Instant observer.</returns>
    IObserver<IUnitProgress> StartFiniteStage(IFiniteStage stage, IUnitProgress target);

    /// <summary>
    /// Start an indefinite progress in a new stage. 
    /// </summary>
    /// <param name="indefiniteStage">Stage info.</param>
    /// <returns>Stage completion callback.</returns>
    IDisposable StartIndefiniteStage(IIndefiniteStage indefiniteStage);

    /// <summary>
    /// Set new window in Z-order chain, take Window Information from it.
    /// </summary>
    /// <param name="window">New behind window.</param>
    void SetBehindWindow(IntPtr window);

    /// <summary>
    /// Freeze Splash Screen.
    /// </summary>
    void Freeze();

    /// <summary>
    /// Close Splash Screen.
    /// </summary>
    void Close();

    /// <summary>
    /// Bring Splash Screen to front.
    /// </summary>
    void BringToFront();
}
