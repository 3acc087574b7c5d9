/*
 * Visitor that records every TabDto in a docking DTO tree into Tabs, in the order the tree's
 * Accept methods reach them.
 */
using System.Collections.Generic;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace GarlaTro.Magneto.RemoteTabs.Contracts.FluentAPI
{
    public class TabsCollector : TabDtoVisitor
    {
        private readonly List<TabDto> _tabs = new List<TabDto>();

        /// <summary>
        /// Exposes the collected list itself, and it holds references to the DTOs in the tree, so
        /// changes made through it reach the tree.
        /// </summary>
        public List<TabDto> Tabs => _tabs;

        public override void Visit(TabDto tabDto)
        {
            _tabs.Add(tabDto);
        }
    }
}
