using System.Runtime.InteropServices;

// Names the single toolbar instance (InstanceAwareApplication.GenerateInstanceId).
[assembly: Guid("4CEB945C-BD7D-44AF-9FF3-D12F51F1A709")]
