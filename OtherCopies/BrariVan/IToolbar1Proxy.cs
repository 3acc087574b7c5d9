using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.CodeDom.Compiler;
using BrariVan.Toolbar;

namespace BrariVan
{
    /// <summary>
    /// A reusable Toolbar that supports different use cases, such as snapshots, preferences and arbitrary tools.
	/// 
	/// The Toolbar application is specific to a UI technology. The same ahs to happen for the changes or actions a Toolbar can control on a UI.
	/// 
	/// Tools are a visual representation (a control which can be a button, a menu item, whatever is suited) that will change the UI attached to the toolbar. Tools are static as they are registered when the toolbar is created. They are stored alongside the Toolbar and are available in a Tool collection grouped in different tabs. A tool cannot be deleted, but can be changed by setting the UIChanges attribute which must be a list of UIChange objects.
	/// 
	/// There are two default tabs: Preferences and Snapshots.
	/// 
	/// If there is data for the preferences tab then it will automatically appear in the toolbar and can not be removed. Developers can only access the preferences section by LoadFromPreferences and SaveToPreferences commands (which the UI might not be able to show as a tool button).
	/// 
	/// If the toolbar supports snapshots (which can be configured or not), then snapshots will appear in the Snapshots tab. Snapshots can be created, restored, deleted and updated (i.e. making a snapshot default after it was created). The UI will show a list of available snapshots in a Combobox that can be reloaded on demand, and its selection can be changed.
	/// 
	/// A good UI will then show widgets for both the snapshot section and preferences and will not keep users try to save something.
    /// </summary>
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.2.0")]
    public interface IToolbar1Proxy
    {
        /// <summary>
        /// Gets the virtual application instance the proxy delegates to.
        /// </summary>
        Int32 InstanceId { get; }
        /// <summary>
        /// Asynchronously invokes the SaveToPreferences operation. When management of the Preferences is not disabled, this operation allows to save control values into a preferences entry to be restored later.
        /// </summary>
        /// <param name="message">The request message for the SaveToPreferences operation</param>
        Task<VoidMessage1> SaveToPreferences1(SavePreferencesRequestMessage1 message);
        /// <summary>
        /// Asynchronously invokes the SaveToPreferences operation. When management of the Preferences is not disabled, this operation allows to save control values into a preferences entry to be restored later.
        /// </summary>
        /// <param name="message">The request message for the SaveToPreferences operation</param>
        /// <param name="timeout">The maximum time to wait for a response</param>
        Task<VoidMessage1> SaveToPreferences1(SavePreferencesRequestMessage1 message, TimeSpan timeout);
        /// <summary>
        /// Asynchronously invokes the SaveToPreferences operation. When management of the Preferences is not disabled, this operation allows to save control values into a preferences entry to be restored later.
        /// </summary>
        /// <param name="message">The request message for the SaveToPreferences operation</param>
        /// <param name="cancellationToken">A token used to cancel the request when it did not yet complete</param>
        Task<VoidMessage1> SaveToPreferences1(SavePreferencesRequestMessage1 message, CancellationToken cancellationToken);
        /// <summary>
        /// Asynchronously checks whether the SaveToPreferences operation can be invoked.
        /// </summary>
        Task<Boolean> CanInvokeSaveToPreferences1();
        
        /// <summary>
        /// Asynchronously invokes the LoadFromPreferences operation. When management of the Preferences is not disabled, this operation allows to load controls values from a preferences entry.
        /// </summary>
        /// <param name="message">The request message for the LoadFromPreferences operation</param>
        Task<LoadPreferencesResponseMessage1> LoadFromPreferences1(LoadPreferencesRequestMessage1 message);
        /// <summary>
        /// Asynchronously invokes the LoadFromPreferences operation. When management of the Preferences is not disabled, this operation allows to load controls values from a preferences entry.
        /// </summary>
        /// <param name="message">The request message for the LoadFromPreferences operation</param>
        /// <param name="timeout">The maximum time to wait for a response</param>
        Task<LoadPreferencesResponseMessage1> LoadFromPreferences1(LoadPreferencesRequestMessage1 message, TimeSpan timeout);
        /// <summary>
        /// Asynchronously invokes the LoadFromPreferences operation. When management of the Preferences is not disabled, this operation allows to load controls values from a preferences entry.
        /// </summary>
        /// <param name="message">The request message for the LoadFromPreferences operation</param>
        /// <param name="cancellationToken">A token used to cancel the request when it did not yet complete</param>
        Task<LoadPreferencesResponseMessage1> LoadFromPreferences1(LoadPreferencesRequestMessage1 message, CancellationToken cancellationToken);
        /// <summary>
        /// Asynchronously checks whether the LoadFromPreferences operation can be invoked.
        /// </summary>
        Task<Boolean> CanInvokeLoadFromPreferences1();
        
        /// <summary>
        /// Asynchronously invokes the GetSnapshot operation. Query a snapshot by using the information in a Reference object. The returned Snapshot object will contain the snapshotContent (an arbitrary object) and informations about the check out date and user.
        /// </summary>
        /// <param name="message">The request message for the GetSnapshot operation</param>
        Task<SnapshotContentMessage1> GetSnapshot1(SnapshotReferenceMessage1 message);
        /// <summary>
        /// Asynchronously invokes the GetSnapshot operation. Query a snapshot by using the information in a Reference object. The returned Snapshot object will contain the snapshotContent (an arbitrary object) and informations about the check out date and user.
        /// </summary>
        /// <param name="message">The request message for the GetSnapshot operation</param>
        /// <param name="timeout">The maximum time to wait for a response</param>
        Task<SnapshotContentMessage1> GetSnapshot1(SnapshotReferenceMessage1 message, TimeSpan timeout);
        /// <summary>
        /// Asynchronously invokes the GetSnapshot operation. Query a snapshot by using the information in a Reference object. The returned Snapshot object will contain the snapshotContent (an arbitrary object) and informations about the check out date and user.
        /// </summary>
        /// <param name="message">The request message for the GetSnapshot operation</param>
        /// <param name="cancellationToken">A token used to cancel the request when it did not yet complete</param>
        Task<SnapshotContentMessage1> GetSnapshot1(SnapshotReferenceMessage1 message, CancellationToken cancellationToken);
        /// <summary>
        /// Asynchronously checks whether the GetSnapshot operation can be invoked.
        /// </summary>
        Task<Boolean> CanInvokeGetSnapshot1();
        
        /// <summary>
        /// Asynchronously invokes the DeleteSnapshot operation. Delete a snapshot by using a reference.
        /// </summary>
        /// <param name="message">The request message for the DeleteSnapshot operation</param>
        Task<VoidMessage1> DeleteSnapshot1(SnapshotReferenceMessage1 message);
        /// <summary>
        /// Asynchronously invokes the DeleteSnapshot operation. Delete a snapshot by using a reference.
        /// </summary>
        /// <param name="message">The request message for the DeleteSnapshot operation</param>
        /// <param name="timeout">The maximum time to wait for a response</param>
        Task<VoidMessage1> DeleteSnapshot1(SnapshotReferenceMessage1 message, TimeSpan timeout);
        /// <summary>
        /// Asynchronously invokes the DeleteSnapshot operation. Delete a snapshot by using a reference.
        /// </summary>
        /// <param name="message">The request message for the DeleteSnapshot operation</param>
        /// <param name="cancellationToken">A token used to cancel the request when it did not yet complete</param>
        Task<VoidMessage1> DeleteSnapshot1(SnapshotReferenceMessage1 message, CancellationToken cancellationToken);
        /// <summary>
        /// Asynchronously checks whether the DeleteSnapshot operation can be invoked.
        /// </summary>
        Task<Boolean> CanInvokeDeleteSnapshot1();
        
        /// <summary>
        /// Asynchronously invokes the UpdateSnapshot operation. Update a snapshot by using an UpdateSnapshotRequest object.
        /// </summary>
        /// <param name="message">The request message for the UpdateSnapshot operation</param>
        Task<VoidMessage1> UpdateSnapshot1(UpdateSnapshotRequestMessage1 message);
        /// <summary>
        /// Asynchronously invokes the UpdateSnapshot operation. Update a snapshot by using an UpdateSnapshotRequest object.
        /// </summary>
        /// <param name="message">The request message for the UpdateSnapshot operation</param>
        /// <param name="timeout">The maximum time to wait for a response</param>
        Task<VoidMessage1> UpdateSnapshot1(UpdateSnapshotRequestMessage1 message, TimeSpan timeout);
        /// <summary>
        /// Asynchronously invokes the UpdateSnapshot operation. Update a snapshot by using an UpdateSnapshotRequest object.
        /// </summary>
        /// <param name="message">The request message for the UpdateSnapshot operation</param>
        /// <param name="cancellationToken">A token used to cancel the request when it did not yet complete</param>
        Task<VoidMessage1> UpdateSnapshot1(UpdateSnapshotRequestMessage1 message, CancellationToken cancellationToken);
        /// <summary>
        /// Asynchronously checks whether the UpdateSnapshot operation can be invoked.
        /// </summary>
        Task<Boolean> CanInvokeUpdateSnapshot1();
        
        /// <summary>
        /// Asynchronously invokes the CreateSnapshot operation. Create a snapshot by using an CreateSnapshotRequest object. Returns a reference to the created snapshot.
        /// </summary>
        /// <param name="message">The request message for the CreateSnapshot operation</param>
        Task<SnapshotReferenceMessage1> CreateSnapshot1(CreateSnapshotRequestMessage1 message);
        /// <summary>
        /// Asynchronously invokes the CreateSnapshot operation. Create a snapshot by using an CreateSnapshotRequest object. Returns a reference to the created snapshot.
        /// </summary>
        /// <param name="message">The request message for the CreateSnapshot operation</param>
        /// <param name="timeout">The maximum time to wait for a response</param>
        Task<SnapshotReferenceMessage1> CreateSnapshot1(CreateSnapshotRequestMessage1 message, TimeSpan timeout);
        /// <summary>
        /// Asynchronously invokes the CreateSnapshot operation. Create a snapshot by using an CreateSnapshotRequest object. Returns a reference to the created snapshot.
        /// </summary>
        /// <param name="message">The request message for the CreateSnapshot operation</param>
        /// <param name="cancellationToken">A token used to cancel the request when it did not yet complete</param>
        Task<SnapshotReferenceMessage1> CreateSnapshot1(CreateSnapshotRequestMessage1 message, CancellationToken cancellationToken);
        /// <summary>
        /// Asynchronously checks whether the CreateSnapshot operation can be invoked.
        /// </summary>
        Task<Boolean> CanInvokeCreateSnapshot1();
        
        /// <summary>
        /// Asynchronously invokes the RestoreSnapshot operation. Load a snapshot by using a reference
        /// </summary>
        /// <param name="message">The request message for the RestoreSnapshot operation</param>
        Task<VoidMessage1> RestoreSnapshot1(SnapshotReferenceMessage1 message);
        /// <summary>
        /// Asynchronously invokes the RestoreSnapshot operation. Load a snapshot by using a reference
        /// </summary>
        /// <param name="message">The request message for the RestoreSnapshot operation</param>
        /// <param name="timeout">The maximum time to wait for a response</param>
        Task<VoidMessage1> RestoreSnapshot1(SnapshotReferenceMessage1 message, TimeSpan timeout);
        /// <summary>
        /// Asynchronously invokes the RestoreSnapshot operation. Load a snapshot by using a reference
        /// </summary>
        /// <param name="message">The request message for the RestoreSnapshot operation</param>
        /// <param name="cancellationToken">A token used to cancel the request when it did not yet complete</param>
        Task<VoidMessage1> RestoreSnapshot1(SnapshotReferenceMessage1 message, CancellationToken cancellationToken);
        /// <summary>
        /// Asynchronously checks whether the RestoreSnapshot operation can be invoked.
        /// </summary>
        Task<Boolean> CanInvokeRestoreSnapshot1();
        
        /// <summary>
        /// Asynchronously invokes the GetAvailableSnapshots operation. Query a list of available snapshots (returns references). This list can be optionally filtered by a search vocabulary and a count maximum.
        /// </summary>
        /// <param name="message">The request message for the GetAvailableSnapshots operation</param>
        Task<GetSnapshotsResponseMessage1> GetAvailableSnapshots1(GetSnapshotsRequestMessage1 message);
        /// <summary>
        /// Asynchronously invokes the GetAvailableSnapshots operation. Query a list of available snapshots (returns references). This list can be optionally filtered by a search vocabulary and a count maximum.
        /// </summary>
        /// <param name="message">The request message for the GetAvailableSnapshots operation</param>
        /// <param name="timeout">The maximum time to wait for a response</param>
        Task<GetSnapshotsResponseMessage1> GetAvailableSnapshots1(GetSnapshotsRequestMessage1 message, TimeSpan timeout);
        /// <summary>
        /// Asynchronously invokes the GetAvailableSnapshots operation. Query a list of available snapshots (returns references). This list can be optionally filtered by a search vocabulary and a count maximum.
        /// </summary>
        /// <param name="message">The request message for the GetAvailableSnapshots operation</param>
        /// <param name="cancellationToken">A token used to cancel the request when it did not yet complete</param>
        Task<GetSnapshotsResponseMessage1> GetAvailableSnapshots1(GetSnapshotsRequestMessage1 message, CancellationToken cancellationToken);
        /// <summary>
        /// Asynchronously checks whether the GetAvailableSnapshots operation can be invoked.
        /// </summary>
        Task<Boolean> CanInvokeGetAvailableSnapshots1();
        
    }
}
