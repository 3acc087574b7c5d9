// Stand-in for the docking library's pane group (used by
// src/Xceed.Wpf.AvalonDock): panes and nested groups laid side by side or stacked. It writes and
// reads itself as XML (the serializer's V1 layout format goes through DataContractSerializer):
// this stand-in's own element names, <Group> and <Pane> with their sizes and ids, and <Tab> with
// the tab's id, title and state.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using BrariVan.Shell.Contracts.Modularity;

namespace Xceed.Wpf.AvalonDock.Layout
{
    /// <summary>
    /// Writes the group tree as nested Group and Pane elements, each carrying an id and sizes, with
    /// one Tab element per tab, and reads it back by recursion. ReadGroup and ReadPane start with
    /// the reader on the element's start tag, skip unknown elements and leave the reader past the
    /// end tag. They add each new group and pane to its parent before reading into it, and set a
    /// tab's selected and active flags only after adding the tab. A missing or empty attribute
    /// keeps the current size and reads as false for a flag. Lengths are written as "Auto", a
    /// number, or a number followed by "*", so a star width of 2 round-trips as "2*". Accept visits
    /// a copy of the children only when VisitEnter returns true, and always calls VisitLeave.
    /// </summary>
    internal sealed class LayoutAnchorablePaneGroup : LayoutPaneBase<ILayoutPane>, ILayoutOrientableGroup, IXmlSerializable
    {
        private Orientation _orientation;

        public Orientation Orientation
        {
            get => _orientation;
            set => Set(ref _orientation, value, nameof(Orientation));
        }

        public override void Accept(ILayoutPaneVisitor visitor)
        {
            if (visitor.VisitEnter(this))
            {
                foreach (var child in Children.ToList())
                    child.Accept(visitor);
            }

            visitor.VisitLeave(this);
        }

        XmlSchema IXmlSerializable.GetSchema() => null;

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            WriteAttributes(writer, this);
            writer.WriteAttributeString("Orientation", Orientation.ToString());
            WriteChildren(writer, this);
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            ReadGroup(reader, this);
        }

        private static void WriteChildren(XmlWriter writer, LayoutAnchorablePaneGroup group)
        {
            foreach (var child in group.Children)
            {
                if (child is LayoutAnchorablePaneGroup childGroup)
                {
                    writer.WriteStartElement("Group");
                    WriteAttributes(writer, childGroup);
                    writer.WriteAttributeString("Orientation", childGroup.Orientation.ToString());
                    WriteChildren(writer, childGroup);
                    writer.WriteEndElement();
                }
                else if (child is LayoutAnchorablePane pane)
                {
                    writer.WriteStartElement("Pane");
                    WriteAttributes(writer, pane);
                    foreach (var tab in pane.Children)
                    {
                        writer.WriteStartElement("Tab");
                        writer.WriteAttributeString("ContentId", tab.ContentId ?? string.Empty);
                        writer.WriteAttributeString("Title", tab.Title ?? string.Empty);
                        writer.WriteAttributeString("IsTitleOverriden", XmlConvert.ToString(tab.IsTitleOverriden));
                        writer.WriteAttributeString("IsSelected", XmlConvert.ToString(tab.IsSelected));
                        writer.WriteAttributeString("IsActive", XmlConvert.ToString(tab.IsActive));
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
            }
        }

        private static void WriteAttributes<T>(XmlWriter writer, LayoutPaneBase<T> pane) where T : class, ILayoutElement
        {
            writer.WriteAttributeString("DockableId", pane.DockableId.ToString());
            writer.WriteAttributeString("DockWidth", ToString(pane.DockWidth));
            writer.WriteAttributeString("DockHeight", ToString(pane.DockHeight));
            writer.WriteAttributeString("DockMinWidth", XmlConvert.ToString(pane.DockMinWidth));
            writer.WriteAttributeString("DockMinHeight", XmlConvert.ToString(pane.DockMinHeight));
            writer.WriteAttributeString("FloatingWidth", XmlConvert.ToString(pane.FloatingWidth));
            writer.WriteAttributeString("FloatingHeight", XmlConvert.ToString(pane.FloatingHeight));
        }

        private static void ReadAttributes<T>(XmlReader reader, LayoutPaneBase<T> pane) where T : class, ILayoutElement
        {
            var id = reader.GetAttribute("DockableId");
            if (!string.IsNullOrEmpty(id))
                pane.DockableId = UiKey.Create(id);
            pane.DockWidth = ParseLength(reader.GetAttribute("DockWidth"), pane.DockWidth);
            pane.DockHeight = ParseLength(reader.GetAttribute("DockHeight"), pane.DockHeight);
            pane.DockMinWidth = ParseDouble(reader.GetAttribute("DockMinWidth"), pane.DockMinWidth);
            pane.DockMinHeight = ParseDouble(reader.GetAttribute("DockMinHeight"), pane.DockMinHeight);
            pane.FloatingWidth = ParseDouble(reader.GetAttribute("FloatingWidth"), pane.FloatingWidth);
            pane.FloatingHeight = ParseDouble(reader.GetAttribute("FloatingHeight"), pane.FloatingHeight);
        }

        /// <summary>
        /// Reads the attributes and child elements of the element the reader is on, then moves past
        /// its end.
        /// </summary>
        private static void ReadGroup(XmlReader reader, LayoutAnchorablePaneGroup group)
        {
            ReadAttributes(reader, group);
            if (Enum.TryParse(reader.GetAttribute("Orientation"), out Orientation orientation))
                group.Orientation = orientation;

            if (reader.IsEmptyElement)
            {
                reader.Read();
                return;
            }

            reader.Read();
            while (reader.MoveToContent() == XmlNodeType.Element)
            {
                if (reader.LocalName == "Group")
                {
                    var child = new LayoutAnchorablePaneGroup();
                    group.Children.Add(child);
                    ReadGroup(reader, child);
                }
                else if (reader.LocalName == "Pane")
                {
                    var pane = new LayoutAnchorablePane();
                    group.Children.Add(pane);
                    ReadPane(reader, pane);
                }
                else
                {
                    reader.Skip();
                }
            }

            reader.ReadEndElement();
        }

        private static void ReadPane(XmlReader reader, LayoutAnchorablePane pane)
        {
            ReadAttributes(reader, pane);
            if (reader.IsEmptyElement)
            {
                reader.Read();
                return;
            }

            reader.Read();
            while (reader.MoveToContent() == XmlNodeType.Element)
            {
                if (reader.LocalName == "Tab")
                {
                    var tab = new LayoutAnchorable
                    {
                        ContentId = reader.GetAttribute("ContentId"),
                        Title = reader.GetAttribute("Title"),
                        IsTitleOverriden = ParseBool(reader.GetAttribute("IsTitleOverriden")),
                    };
                    pane.Children.Add(tab);
                    tab.IsSelected = ParseBool(reader.GetAttribute("IsSelected"));
                    tab.IsActive = ParseBool(reader.GetAttribute("IsActive"));
                }

                reader.Skip();
            }

            reader.ReadEndElement();
        }

        private static string ToString(GridLength length)
        {
            return length.IsAuto ? "Auto" : XmlConvert.ToString(length.Value) + (length.IsStar ? "*" : string.Empty);
        }

        private static GridLength ParseLength(string text, GridLength fallback)
        {
            if (string.IsNullOrEmpty(text))
                return fallback;
            if (text == "Auto")
                return GridLength.Auto;
            return text.EndsWith("*", StringComparison.Ordinal)
                ? new GridLength(XmlConvert.ToDouble(text.Substring(0, text.Length - 1)), GridUnitType.Star)
                : new GridLength(XmlConvert.ToDouble(text), GridUnitType.Pixel);
        }

        private static double ParseDouble(string text, double fallback)
        {
            return string.IsNullOrEmpty(text) ? fallback : XmlConvert.ToDouble(text);
        }

        private static bool ParseBool(string text)
        {
            return !string.IsNullOrEmpty(text) && XmlConvert.ToBoolean(text);
        }
    }
}
