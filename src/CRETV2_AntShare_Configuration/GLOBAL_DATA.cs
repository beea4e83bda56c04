/*
 * Holds folder names that application startup joins to the current directory to check for, create
 * and set permissions on support folders.
 */
using System.Windows;
using System.Windows.Controls;
using System.Security.Cryptography;

namespace CRETV2_AntShare_Configuration
{
    public static class GLOBAL_DATA
    {
        public static readonly string   ANT_SHARE_DATA_FOLDER = "AntennaShareData";
        public static readonly string   ANT_SHARE_CFG_FOLDER = "AntennaShareConfig";
    }

}
