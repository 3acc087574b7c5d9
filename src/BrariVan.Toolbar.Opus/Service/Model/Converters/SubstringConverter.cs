using System;

namespace BrariVan.Toolbar.Opus.Service.Model.Converters
{
	using BrariVan.Toolbar.Opus.Service.Contracts;
	using BrariVan.Toolbar.Opus.Service.Contracts.Converters;

	/// <summary>
	/// Converter which provides substring of given string
	/// </summary>
	internal class SubstringConverter : IConverter
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="start">Start position in source string</param>
		/// <param name="length">Required length of substring</param>
		public SubstringConverter(int start, int length = Int32.MaxValue)
		{
			Start = start;
			Length = length;
		}

		/// <summary>
		/// Start position in source string
		/// </summary>
		public int Start { get; private set; }

		/// <summary>
		/// Required length of substring
		/// </summary>
		public int Length { get; private set; }

		/// <summary>
		/// Convert value
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public string Convert(string value)
		{
			try
			{
				// Int32.MaxValue is the "to the end" sentinel, so an explicit length of
				// Int32.MaxValue also takes the rest of the string. For example, start 2 on
				// "ABCDEF" gives "CDEF".
				return Length == Int32.MaxValue ? value.Substring(Start) : value.Substring(Start, Length);
			}
			catch (Exception e)
			{
				// A null value, or a start or length outside the string, surfaces as OpusException
				// with the original exception as inner.
				throw new OpusException($"Failed to get substring {Start}:{Length} from value {value}", e);
			}
		}
	}
}
