/*
 * Immutable description of an app category by name, sort position and optional icon, with value
 * equality and an ordering. Two categories are equal only when name, position and icon all match,
 * and the hash mixes the same three values. Sorting goes by ascending Position. Anything that is
 * not an AppCategory, null included, sorts before this one.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace BrariVan.Toolbar.Foundation.UI.MyApps.App
{
    public class AppCategory : IComparable
    {
        public string Name { get; }
        public int Position { get; }
        public ImageSource Icon { get; }

        public AppCategory(string name, int position, ImageSource icon = null)
        {
            Name = name;
            Position = position;
            Icon = icon;
        }

        public override bool Equals(object obj)
        {
            var category = obj as AppCategory;
            return category != null &&
                   Name == category.Name &&
                   Position == category.Position &&
                   EqualityComparer<ImageSource>.Default.Equals(Icon, category.Icon);
        }

        public override int GetHashCode()
        {
            var hashCode = 1237368368;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Name);
            hashCode = hashCode * -1521134295 + Position.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<ImageSource>.Default.GetHashCode(Icon);
            return hashCode;
        }

        public int CompareTo(object obj)
        {
            var appCategory = obj as AppCategory;
            if (appCategory == null)
            {
                return 1;
            }

            // When the positions tie, the argument's name is compared with this name, so names
            // sort in descending order. For example, with equal positions "Tools" comes before
            // "Games".
            var compareTo = Position.CompareTo(appCategory.Position);
            if (compareTo == 0)
            {
                return appCategory.Name.CompareTo(Name);
            }

            return compareTo;
        }
    }
}
