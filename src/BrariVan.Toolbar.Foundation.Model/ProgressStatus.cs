/*
 * Represents one step of a startup or install sequence as an immutable value, optionally with a
 * completion percentage. Fixed steps are shared static instances whose percentage is null.
 * Download steps are built fresh by factory methods that carry a percentage. Equality and hashing
 * compare the step and the percentage rather than references, so a status created twice with the
 * same values compares equal: two calls to DownloadProgress(40) are one example, which lets a
 * repeated report be detected.
 */
namespace BrariVan.Toolbar.Foundation.Model
{
	public class ProgressStatus : IProgressStatus
	{
		/// <summary>
		/// Each field is created once, when the class is first used, and is shared by every caller.
		/// The single-argument constructor leaves ProgressPercentage null, so these instances never
		/// equal a status built with a percentage.
		/// </summary>
		public static readonly IProgressStatus LoadingConfiguration = new ProgressStatus(ProgressStep.LoadingConfiguration);
		public static readonly IProgressStatus InitializingConnectivity = new ProgressStatus(ProgressStep.InitializingConnectivity);
		public static readonly IProgressStatus CheckingForUpdate = new ProgressStatus(ProgressStep.CheckingForUpdate);
		public static readonly IProgressStatus Authenticating = new ProgressStatus(ProgressStep.Authenticating);
		public static readonly IProgressStatus LoadingApplication = new ProgressStatus(ProgressStep.LoadingApplication);
		public static readonly IProgressStatus RetrievingListOfApps = new ProgressStatus(ProgressStep.RetrievingListOfApps);
		public static readonly IProgressStatus EstablishingSso = new ProgressStatus(ProgressStep.EstablishingSso);
		public static readonly IProgressStatus CachingAppIcons = new ProgressStatus(ProgressStep.CachingAppIcons);
		public static readonly IProgressStatus Restarting = new ProgressStatus(ProgressStep.Restarting);
		public static readonly IProgressStatus Initializing = new ProgressStatus(ProgressStep.Initializing);
		public static readonly IProgressStatus CompletingInstallation = new ProgressStatus(ProgressStep.CompletingInstallation);
		public static readonly IProgressStatus CheckingTermConditions = new ProgressStatus(ProgressStep.CheckingTermConditions);
		public static readonly IProgressStatus CheckWebView2RuntimeInstalled = new ProgressStatus(ProgressStep.CheckWebView2RuntimeInstalled);
		public static readonly IProgressStatus CheckingForRuntimeUpdate = new ProgressStatus(ProgressStep.CheckingForRuntimeUpdate);
		public static readonly IProgressStatus InstallingRuntime = new ProgressStatus(ProgressStep.InstallingRuntime);
		public static readonly IProgressStatus CheckingAppTermConditions = new ProgressStatus(ProgressStep.CheckingAppTermConditions);
		public static readonly IProgressStatus CheckingAppAuthentication = new ProgressStatus(ProgressStep.CheckingAppAuthentication);
		public static readonly IProgressStatus CheckingBundleTermConditions = new ProgressStatus(ProgressStep.CheckingBundleTermConditions);
		public static readonly IProgressStatus CheckingBundleAuthentication = new ProgressStatus(ProgressStep.CheckingBundleAuthentication);
		public static readonly IProgressStatus InitializingInterop = new ProgressStatus(ProgressStep.InitializingInterop);
		public static readonly IProgressStatus LoadingPreferences = new ProgressStatus(ProgressStep.LoadingPreferences);
		public static readonly IProgressStatus LoadingFeatureFlags = new ProgressStatus(ProgressStep.LoadingFeatureFlags);
		public static readonly IProgressStatus InitializingDesktopShell = new ProgressStatus(ProgressStep.InitializingDesktopShell);
		public static readonly IProgressStatus CheckingForDesktopShellUpdate = new ProgressStatus(ProgressStep.CheckingForDesktopShellUpdate);
		public static readonly IProgressStatus InstallingDesktopShellUpdate = new ProgressStatus(ProgressStep.InstallingDesktopShellUpdate);
		public static readonly IProgressStatus CheckingForHostUpdate = new ProgressStatus(ProgressStep.CheckingForHostUpdate);
		public static readonly IProgressStatus InstallingHost = new ProgressStatus(ProgressStep.InstallingHost);
		public static readonly IProgressStatus LoadingHost = new ProgressStatus(ProgressStep.LoadingHost);
		public static readonly IProgressStatus InstallingNewVersion = new ProgressStatus(ProgressStep.InstallingNewVersion);
		public static readonly IProgressStatus WaitingForToolbarAuthentication = new ProgressStatus(ProgressStep.WaitingForToolbarAuthentication);
		public static readonly IProgressStatus CheckingFoPlexusBrokerUpdate = new ProgressStatus(ProgressStep.CheckingForPlexusBrokerUpdate);
		public static readonly IProgressStatus InstallingPlexusBrokerUpdate = new ProgressStatus(ProgressStep.InstallingPlexusBrokerUpdate);
		public static readonly IProgressStatus InitializingPlexusInteropBroker = new ProgressStatus(ProgressStep.InitializingPlexusInteropBroker);
		public static readonly IProgressStatus VerifyingApplication = new ProgressStatus(ProgressStep.VerifyingApplication);
		public static readonly IProgressStatus ProbingAuthSystems = new ProgressStatus(ProgressStep.ProbingAuthSystems);

		/// <summary>
		/// Each factory call allocates a new instance. The percentage is stored as given with no
		/// range check, so negative values or values above 100 pass through unchanged. Some
		/// factories return IProgressStatus and others return the concrete ProgressStatus.
		/// </summary>
		public static IProgressStatus DownloadProgress(int percentage) { return new ProgressStatus(ProgressStep.DownloadingApplication, percentage); }
		public static IProgressStatus RunetimeDownloadProgress(int percentage) { return new ProgressStatus(ProgressStep.DownloadingRuntime, percentage); }
		public static ProgressStatus DownloadingHost(int percentage) { return new ProgressStatus(ProgressStep.DownloadingHost, percentage); }
		public static ProgressStatus DownloadingDesktopShellUpdate(int percentage) { return new ProgressStatus(ProgressStep.DownloadingDesktopShellUpdate, percentage); }
		public static ProgressStatus DownloadingPlexusBrokerUpdate(int percentage) { return new ProgressStatus(ProgressStep.DownloadingPlexusBrokerUpdate, percentage); }

		private ProgressStatus(ProgressStep currentStep)
		{
			CurrentStep = currentStep;
		}

		private ProgressStatus(ProgressStep currentStep, int progress)
		{
			CurrentStep = currentStep;
			ProgressPercentage = progress;
		}

		/// <summary>
		/// The setters are private and only the constructors assign them, so a status never changes
		/// after it is created.
		/// </summary>
		public ProgressStep CurrentStep { get; private set; }
		public int? ProgressPercentage { get; private set; }

		/// <summary>
		/// Equals(object) uses this value comparison once its type check has passed. Two null
		/// percentages compare equal under lifted nullable equality.
		/// </summary>
		protected bool Equals(ProgressStatus other)
		{
			return CurrentStep == other.CurrentStep && ProgressPercentage == other.ProgressPercentage;
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			// The runtime types must match exactly, so an instance of a derived type never equals
			// a plain ProgressStatus holding the same values.
			if (obj.GetType() != GetType()) return false;
			return Equals((ProgressStatus)obj);
		}

		public override int GetHashCode()
		{
			// Multiplies the step's integer value by 397 and combines it with the percentage's
			// hash by XOR; a null percentage hashes to 0. For a step whose integer value is 2 with
			// percentage 10, the result is 794 ^ 10 = 784.
			return ((int)CurrentStep * 397) ^ (ProgressPercentage.GetHashCode());
		}

		public override string ToString()
		{
			// A null percentage prints as nothing after its label, because string interpolation
			// renders null as empty.
			return $"{nameof(CurrentStep)}: {CurrentStep}, {nameof(ProgressPercentage)}: {ProgressPercentage}";
		}
	}
}
