/*
 * Builds the connectivity tree for one application from its DTOs. Create puts addresses listed
 * directly under the application into a leading visible "General" group, then turns each group DTO
 * into a ConnectivityGroup in order; CreateAddresses expands each address DTO into one
 * ConnectivityAddress per port, and each address DTO gets its own check service from the injected
 * factory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrariVan.Toolbar.DataAccess.ClientDiagnostics;
using BrariVan.Toolbar.DataAccess.TestConnection;

namespace BrariVan.Toolbar.Foundation.Model.ClientDiagnostics
{
    class ConnectivityTopGroupFactory : IConnectivityTopGroupFactory
    {
        private readonly Func<ICheckConnectivityService> _checkConnectivityServiceFactory;

        public ConnectivityTopGroupFactory(Func<ICheckConnectivityService> checkConnectivityServiceFactory)
        {
            _checkConnectivityServiceFactory = checkConnectivityServiceFactory;
        }

        public IConnectivityTopGroup Create(IConnectivityAppDto appDto)
        {
            var connectivityGroups = new List<IConnectivityGroup>();
            // Items that are neither address nor group DTOs are ignored by both OfType filters.
            var addressDtos = appDto.ConnectivityItems.OfType<IConnectivityAddressDto>().ToArray();
            // Example: an app with two direct addresses and one group DTO yields two groups,
            // General first; with no direct addresses no General group is added.
            if (addressDtos.Any())
            {
                //Add General connectivity group for addresses
                connectivityGroups.Add(new ConnectivityGroup("General", false, addressDtos.SelectMany(CreateAddresses)));
            }

            var groups = appDto.ConnectivityItems.OfType<IConnectivityGroupDto>().ToArray();
            connectivityGroups.AddRange(groups.Select(CreateGroup));
            return new ConnectivityTopGroup(appDto.Title, appDto.Hidden, connectivityGroups);
        }

        private IConnectivityGroup CreateGroup(IConnectivityGroupDto groupDto)
        {
            // Group DTOs nested inside a group are dropped; only its address DTOs become items.
            var addresses = groupDto.ConnectivityItems.OfType<IConnectivityAddressDto>().SelectMany(CreateAddresses);
            return new ConnectivityGroup(groupDto.Title, groupDto.Hidden, addresses);
        }

        private IEnumerable<IConnectivityAddress> CreateAddresses(IConnectivityAddressDto addressDto)
        {
            // One service per address DTO, shared by every port expanded from it.
            var checkConnectivityService = _checkConnectivityServiceFactory();
            // With no ports listed, host and port come from ExtractPort applied to the DTO's URL.
            if (addressDto.Ports == null || !addressDto.Ports.Any())
            {
                string url;
                var port = ExtractPort(addressDto.Url, out url);
                return new[] { new ConnectivityAddress(addressDto.Title, url, port, addressDto.Method, checkConnectivityService) };
            }

            if (addressDto.Ports.Count() == 1)
            {
                return new[] { new ConnectivityAddress(addressDto.Title, addressDto.Url, addressDto.Ports.Single(), addressDto.Method, checkConnectivityService) };
            }

            // Example: Ports {80, 443} on URL "server" yield two addresses whose Url reads
            // "server:80" and "server:443".
            return addressDto.Ports.Select((port) => new ConnectivityAddress(addressDto.Title, addressDto.Url, port, addressDto.Method, checkConnectivityService));
        }

        private int? ExtractPort(string url, out string resultUrl)
        {
            int indexOfColon = url.LastIndexOf(':');
            int lastIndexOfColon = url.LastIndexOf(':');

            if (indexOfColon == lastIndexOfColon)
            {
                resultUrl = url;
                return null;
            }

            resultUrl = url.Substring(0, indexOfColon);
            return int.Parse(url.Substring(indexOfColon + 1));
        }
    }
}
