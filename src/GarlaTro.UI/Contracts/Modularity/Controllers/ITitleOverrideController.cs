using System;
using BrariVan.Shell.Contracts.Modularity.Controllers;

namespace GarlaTro.UI.Contracts.Modularity.Controllers
{
    /// <summary>
    /// Provides mechanism to override component title.
    /// </summary>
    /// <remarks>
    /// Purpose of this controller is to provide generic mechanism to override 
    /// component title, for example in the case when component becomes dirty and 
    /// it needs to append some prefix to the titleana wants title to reset back 
    /// to from it was overriden.
    /// </remarks>
    /// <example>
    /// It is assets editor that for example shows 'My result editor' as title and 
    /// it has associated 'Result editor' component. As soon as asset editor will 
    /// be saved - it uses this controller to append '*' prefix it it own title 
    /// (because asset is dirty). In order to be able to reset title back to what it 
    /// was before overriding, it calls <see cref="SetTitleOverride"/> with null 
    /// as a parameter, and <see cref="GarlaTro.UI.Modularity.Controllers.TabController"/> 
    /// detects that it was set back to null and starts to use component title instead.  
    /// </example>
    public interface ITitleOverrideController : IController
    {
        /// <summary>
        /// Gets whatever title was overriden or not.
        /// </summary>
        bool IsTitleOverriden { get; }

        /// <summary>
        /// Overrides component title.
        /// </summary>
        /// <param name="title">New title. It should not be null.</param>
        void SetTitleOverride(string title);

        /// <summary>
        /// Clears overriden title flag.
        /// </summary>
        void ClearTitleOverrideFlag();

        /// <summary>
        /// The title of the component has been overriden.
        /// </summary>
        event EventHandler IsTitleOverridenChanged;
    }
}
