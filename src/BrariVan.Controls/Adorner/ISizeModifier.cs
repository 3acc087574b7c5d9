/*
 * Lets an implementer map one WPF Size to another behind a single interface.
 */
using System.Windows;

namespace BrariVan.Controls.Adorner
{
	internal interface ISizeModifier
	{
		Size Modify(Size inputSize);
	}
}
