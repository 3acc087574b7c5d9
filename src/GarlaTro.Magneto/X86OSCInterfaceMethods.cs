using System;
using System.Threading;
using System.Threading.Tasks;
using System.CodeDom.Compiler;

using BrariVan.Synapse.Client;
using GarlaTro.Magneto.Ambassador;

namespace GarlaTro.Magneto
{
	[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.2.0")]
	public interface IMissionControlForAmbassador1Proxy
	{
	    int InstanceId { get; }
		System.Threading.Tasks.Task<VoidMessage1> Connect1(ApplicationMessage1 message);
		System.Threading.Tasks.Task<VoidMessage1> Connect1(ApplicationMessage1 message, System.TimeSpan timeout);
		System.Threading.Tasks.Task<VoidMessage1> Connect1(ApplicationMessage1 message, System.Threading.CancellationToken cancellationToken);
		System.Threading.Tasks.Task<bool> CanInvokeConnect1();
		System.Threading.Tasks.Task<VoidMessage1> Connect2(ApplicationMessage2 message);
		System.Threading.Tasks.Task<VoidMessage1> Connect2(ApplicationMessage2 message, System.TimeSpan timeout);
		System.Threading.Tasks.Task<VoidMessage1> Connect2(ApplicationMessage2 message, System.Threading.CancellationToken cancellationToken);
		System.Threading.Tasks.Task<bool> CanInvokeConnect2();
		System.Threading.Tasks.Task<VoidMessage1> OnCloseComponent1(UiKeyMessage1 message);
		System.Threading.Tasks.Task<VoidMessage1> OnCloseComponent1(UiKeyMessage1 message, System.TimeSpan timeout);
		System.Threading.Tasks.Task<VoidMessage1> OnCloseComponent1(UiKeyMessage1 message, System.Threading.CancellationToken cancellationToken);
		System.Threading.Tasks.Task<bool> CanInvokeOnCloseComponent1();
		System.Threading.Tasks.Task<VoidMessage1> OnOpenComponent1(ComponentMessage1 message);
		System.Threading.Tasks.Task<VoidMessage1> OnOpenComponent1(ComponentMessage1 message, System.TimeSpan timeout);
		System.Threading.Tasks.Task<VoidMessage1> OnOpenComponent1(ComponentMessage1 message, System.Threading.CancellationToken cancellationToken);
		System.Threading.Tasks.Task<bool> CanInvokeOnOpenComponent1();
		System.Threading.Tasks.Task<VoidMessage1> OnOpenComponent2(ComponentMessage2 message);
		System.Threading.Tasks.Task<VoidMessage1> OnOpenComponent2(ComponentMessage2 message, System.TimeSpan timeout);
		System.Threading.Tasks.Task<VoidMessage1> OnOpenComponent2(ComponentMessage2 message, System.Threading.CancellationToken cancellationToken);
		System.Threading.Tasks.Task<bool> CanInvokeOnOpenComponent2();
		System.Threading.Tasks.Task<BooleanMessage1> OnOpenWindowComponent1(WindowComponentMessage1 message);
		System.Threading.Tasks.Task<BooleanMessage1> OnOpenWindowComponent1(WindowComponentMessage1 message, System.TimeSpan timeout);
		System.Threading.Tasks.Task<BooleanMessage1> OnOpenWindowComponent1(WindowComponentMessage1 message, System.Threading.CancellationToken cancellationToken);
		System.Threading.Tasks.Task<bool> CanInvokeOnOpenWindowComponent1();
		System.Threading.Tasks.Task<BooleanMessage1> OnOpenWindowComponent2(WindowComponentMessage2 message);
		System.Threading.Tasks.Task<BooleanMessage1> OnOpenWindowComponent2(WindowComponentMessage2 message, System.TimeSpan timeout);
		System.Threading.Tasks.Task<BooleanMessage1> OnOpenWindowComponent2(WindowComponentMessage2 message, System.Threading.CancellationToken cancellationToken);
		System.Threading.Tasks.Task<bool> CanInvokeOnOpenWindowComponent2();
		System.Threading.Tasks.Task<BooleanMessage1> OnOpenWindowComponent3(WindowComponentMessage3 message);
		System.Threading.Tasks.Task<BooleanMessage1> OnOpenWindowComponent3(WindowComponentMessage3 message, System.TimeSpan timeout);
		System.Threading.Tasks.Task<BooleanMessage1> OnOpenWindowComponent3(WindowComponentMessage3 message, System.Threading.CancellationToken cancellationToken);
		System.Threading.Tasks.Task<bool> CanInvokeOnOpenWindowComponent3();
		System.Threading.Tasks.Task<VoidMessage1> SaveAndClose1(EntryPointInstanceCollectionMessage1 message);
		System.Threading.Tasks.Task<VoidMessage1> SaveAndClose1(EntryPointInstanceCollectionMessage1 message, System.TimeSpan timeout);
		System.Threading.Tasks.Task<VoidMessage1> SaveAndClose1(EntryPointInstanceCollectionMessage1 message, System.Threading.CancellationToken cancellationToken);
		System.Threading.Tasks.Task<bool> CanInvokeSaveAndClose1();
		System.Threading.Tasks.Task<ComponentRelatedApplicationsMessage1> GetRelatedApplications1(ComponentMessage1 message);
		System.Threading.Tasks.Task<ComponentRelatedApplicationsMessage1> GetRelatedApplications1(ComponentMessage1 message, System.TimeSpan timeout);
		System.Threading.Tasks.Task<ComponentRelatedApplicationsMessage1> GetRelatedApplications1(ComponentMessage1 message, System.Threading.CancellationToken cancellationToken);
		System.Threading.Tasks.Task<bool> CanInvokeGetRelatedApplications1();
		System.Threading.Tasks.Task<ComponentRelatedApplicationsMessage1> GetRelatedApplications2(ComponentMessage2 message);
		System.Threading.Tasks.Task<ComponentRelatedApplicationsMessage1> GetRelatedApplications2(ComponentMessage2 message, System.TimeSpan timeout);
		System.Threading.Tasks.Task<ComponentRelatedApplicationsMessage1> GetRelatedApplications2(ComponentMessage2 message, System.Threading.CancellationToken cancellationToken);
		System.Threading.Tasks.Task<bool> CanInvokeGetRelatedApplications2();
		System.Threading.Tasks.Task<VoidMessage1> LaunchRelatedApplication1(RelatedApplicationIdentifierMessage1 message);
		System.Threading.Tasks.Task<VoidMessage1> LaunchRelatedApplication1(RelatedApplicationIdentifierMessage1 message, System.TimeSpan timeout);
		System.Threading.Tasks.Task<VoidMessage1> LaunchRelatedApplication1(RelatedApplicationIdentifierMessage1 message, System.Threading.CancellationToken cancellationToken);
		System.Threading.Tasks.Task<bool> CanInvokeLaunchRelatedApplication1();
		System.IObservable<EntryPointInstanceProgressNotificationMessage1> GetEntryPointProgressNotifications1();
		System.IObservable<EntryPointInstanceProgressNotificationMessage1> GetEntryPointProgressNotifications1(System.TimeSpan timeout);
		System.IObservable<EntryPointInstanceProgressNotificationMessage1> GetEntryPointProgressNotifications1(System.Threading.CancellationToken cancellationToken);
		System.Threading.Tasks.Task<bool> CanInvokeGetEntryPointProgressNotifications1();
		System.IObservable<ApplicationInstanceProgressNotificationMessage1> GetApplicationProgressNotifications1();
		System.IObservable<ApplicationInstanceProgressNotificationMessage1> GetApplicationProgressNotifications1(System.TimeSpan timeout);
		System.IObservable<ApplicationInstanceProgressNotificationMessage1> GetApplicationProgressNotifications1(System.Threading.CancellationToken cancellationToken);
		System.Threading.Tasks.Task<bool> CanInvokeGetApplicationProgressNotifications1();
	}
}

namespace GarlaTro.Magneto.Ambassador
{
	#region Ambassador Messages
	[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.2.0")]
	public enum NotificationKind1
	{
		Started = 1,
		OnNext,
		OnError,
		OnCompleted
	}
	[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.2.0")]
	public enum ProgressKind1
	{
		Started = 1,
		Updated,
		Completed
	}
	[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.2.0")]
	public enum WindowState1
	{
		Normal = 1, 
		Minimized,
		Maximized
	}
	#endregion
}
