/*
 * Binary size constants: Kb is 1024, Mb is 1,048,576 and Gb is 1,073,741,824 bytes, all within int
 * range.
 */
namespace BrariVan.Synapse.Transport
{
	public static class DataUnits
	{
		public const int Kb = 1024;
		public const int Mb = Kb * Kb;
		public const int Gb = Mb * Kb;
	}
}
