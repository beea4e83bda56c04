/*
 * Exposes three static routed commands, named for configuration open, save and export, each a
 * single shared instance.
 */
using System.Windows.Input;

namespace CRETV2_AntShare_Configuration
{
    public static class AntShareCommands
    {
        public static readonly RoutedCommand ConfigurationOpenCmd = new RoutedCommand();
        public static readonly RoutedCommand ConfigurationSaveCmd = new RoutedCommand();
        public static readonly RoutedCommand ConfigurationExportCmd = new RoutedCommand();
    }
}
