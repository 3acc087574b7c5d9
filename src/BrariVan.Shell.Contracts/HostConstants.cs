/*
 * Fixed layout sizes for tab headers and host windows, with windows at least 580 by 280 and 800 by
 * 600 by default.
 */
namespace BrariVan.Shell.Contracts
{
    public static class HostConstants
    {
        public const double TabHeaderWidth = 148;
        public const double TabHeaderSpacing = 0;

        public const double MinimumWindowWidth = 580;
        public const double MinimumWindowHeight = 280;

        public const double DefaultWindowWidth = 800;
        public const double DefaultWindowHeight = 600;
    }
}
