using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Windows;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Security.Cryptography;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace CRETV2_AntShare_Configuration
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public class App : Application
    {
        private const string strMessageNoFolderPermission = "A support folder or its required permissions is missing.  On \"OK\", this program will restart and run with Administrator privileges.";
        private const string strMessageDeclineUACStep = "You have declined to allow this program to execute with Administrator privileges.  As a result, this program will exit.";

        private bool _contentLoaded;

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            bool        viewConfigDataMode = false;
            string      modelNameFromCmdArgs = String.Empty;
            byte[]      shareConfigDataFromCmdArgs = null;

            AppDomain currentDomain = AppDomain.CurrentDomain;

            Trace.WriteLine(String.Format("   ==>Application_Startup: NumArgs[{0}]", e.Args.Length));
            foreach (String s in e.Args)
            {
                Trace.WriteLine(String.Format("   ==>Application_Startup:ARG> {0}", s));
                if (s == "VIEW")
                {
                    viewConfigDataMode = true;
                }
                else if (s.Contains("ANT_SHARE_CFG_DATA"))
                {
                    string[] str_substr = s.Split(new Char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);

                    if (str_substr != null && str_substr.Length == 2 && (str_substr[0] == "ANT_SHARE_CFG_DATA"))
                    {
                        GetAntShareCfgDataParams(str_substr[1], ref modelNameFromCmdArgs, ref shareConfigDataFromCmdArgs);
                    }
                }
            }

            if (!viewConfigDataMode)
            {
                DirectoryInfo antShareDataDirInfo = new DirectoryInfo(String.Format(@"{0}\{1}", Directory.GetCurrentDirectory(), GLOBAL_DATA.ANT_SHARE_DATA_FOLDER));
                DirectoryInfo antShareConfigDirInfo = new DirectoryInfo(String.Format(@"{0}\{1}", Directory.GetCurrentDirectory(), GLOBAL_DATA.ANT_SHARE_CFG_FOLDER));

                // Get the arguments
                string arguments = String.Join(" ", e.Args);

                if (antShareDataDirInfo.Exists == false || antShareConfigDirInfo.Exists == false)
                {
                    Trace.WriteLine(String.Format("Application_Startup: e.Args.ToString()[{0}] IsRunasAdministrator[{1}]", arguments, (CurrentUserSecurity.IsRunasAdministrator() ? "YES" : "NO")));
                    // Check UAC If yes current user has admin privileges. 
                    if (CurrentUserSecurity.IsRunasAdministrator() == false)
                    {
                        bool isok = RunProcessAsAdminElevated(arguments);
                        if (!isok)
                        {
                            MessageBox.Show(strMessageDeclineUACStep, "Antenna Share Configuration", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        }
                        Shutdown(1);
                        return;
                    }

                    System.Diagnostics.Trace.WriteLine(String.Format("Application_Startup: antShareDataDirInfo.Exists[{0}] antShareConfigDirInfo.Exists[{1}]", antShareDataDirInfo.Exists, antShareConfigDirInfo.Exists));

                    if (antShareDataDirInfo.Exists == false)
                    {
                        if (CurrentUserSecurity.IsRunasAdministrator())
                        {
                            antShareDataDirInfo.Create();
                            CurrentUserSecurity.SetFolderPermission(antShareDataDirInfo, "Everyone");
                            CurrentUserSecurity.SetFolderPermission(antShareDataDirInfo, "Users");
                        }
                    }
                    if (antShareConfigDirInfo.Exists == false)
                    {
                        if (CurrentUserSecurity.IsRunasAdministrator())
                        {
                            antShareConfigDirInfo.Create();
                        }
                    }

                }
                else
                {
                    if (antShareDataDirInfo.Exists)
                    {
                        bool okStatusEveryone = CurrentUserSecurity.CheckFolderPermissionForUser(antShareDataDirInfo, "Everyone");
                        bool okStatusUsers = CurrentUserSecurity.CheckFolderPermissionForUser(antShareDataDirInfo, @"BUILTIN\Users");

                        if (!okStatusEveryone || !okStatusUsers)
                        {
                            if (CurrentUserSecurity.IsRunasAdministrator() == false)
                            {
                                bool isok = RunProcessAsAdminElevated(arguments);
                                if (!isok)
                                {
                                    MessageBox.Show(strMessageDeclineUACStep, "Antenna Share Configuration", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                }
                                Shutdown(1);
                                return;
                            }
                        }

                        if (!okStatusEveryone || !okStatusUsers)
                        {
                            if (CurrentUserSecurity.IsRunasAdministrator())
                            {
                                CurrentUserSecurity.SetFolderPermission(antShareDataDirInfo, "Everyone");
                                CurrentUserSecurity.SetFolderPermission(antShareDataDirInfo, "Users");
                            }
                        }
                    }
                }
            }

            if (!viewConfigDataMode)
            {
                MainWindow startWin = new MainWindow()
                {
                    cmdArgAntennaModel = modelNameFromCmdArgs,
                    cmdArgAntennaShareMap = shareConfigDataFromCmdArgs
                };

                startWin.Show();
            }
            else        // VIEW Only mode : eg VIEW ANT_SHARE_CFG_DATA=01<model length><model name bytes>02<map info bytes>
            {
                bool allConfigFilesPresentOK = false;
                Trace.WriteLine(String.Format("   ==>Application_Startup:AntModel>[{0}] AntMapInfoLen>[{1}]", modelNameFromCmdArgs, (shareConfigDataFromCmdArgs != null) ? shareConfigDataFromCmdArgs.Length : 0));
                if (!String.IsNullOrEmpty(modelNameFromCmdArgs) && shareConfigDataFromCmdArgs != null && shareConfigDataFromCmdArgs.Length > 0 && !String.IsNullOrEmpty(modelNameFromCmdArgs))
                {
                    string folder = String.Format(@".\{0}", AntShareViewWindow.ANT_SHARE_CONFIG_FOLDER);
                    
                    if (!Directory.Exists(folder))
                    {
                        Directory.CreateDirectory(folder);
                    }

                    IEnumerable<string> imgFiles = from s in Directory.EnumerateFiles(folder, string.Format("{0}*.*", modelNameFromCmdArgs), SearchOption.TopDirectoryOnly)
                                                   where s.ToLower().EndsWith(".png") || s.ToLower().EndsWith(".jpg")
                                                   select s;
                    if (imgFiles.Count() == 1)
                    {
                        modelNameFromCmdArgs = Path.GetFileNameWithoutExtension(imgFiles.ElementAt(0));
                        Trace.WriteLine(String.Format("  FileName: {0}  antModelName1[{1}] ", imgFiles.ElementAt(0), modelNameFromCmdArgs));
                        if (File.Exists(String.Format(@"{0}\{1}.ANNOTD_", folder, modelNameFromCmdArgs)))
                        {
                            if (File.Exists(String.Format(@"{0}\{1}.ngcr2", folder, modelNameFromCmdArgs)) || File.Exists(String.Format(@"{0}\{1}.ngcr2e", folder, modelNameFromCmdArgs)))
                            {
                                allConfigFilesPresentOK = true;
                            }
                        }
                    }
                }

                if (allConfigFilesPresentOK && shareConfigDataFromCmdArgs != null && !String.IsNullOrEmpty(modelNameFromCmdArgs))
                {
                    AntShareViewWindow  viewWin = new AntShareViewWindow()
                    {
                        AntennaModelName = modelNameFromCmdArgs,
                        AntennaModelMap = shareConfigDataFromCmdArgs
                    };

                    viewWin.Show();
                    return;
                }
                else if (String.IsNullOrEmpty(modelNameFromCmdArgs))
                {
                    //For invalid model request 
                    MessageBox.Show(String.Format("View Antenna Share Configuration FAILED, Invalid Antenna Model Name!", modelNameFromCmdArgs), "Antenna Share View", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                else if (shareConfigDataFromCmdArgs == null)
                {
                    //For invalid input config data from server
                    MessageBox.Show(String.Format("View Antenna Share Configuration FAILED, Invalid or no Antenna Share data available!", modelNameFromCmdArgs), "Antenna Share View", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                else if (!allConfigFilesPresentOK)
                {
                    //For missing support files of the antenna model
                    MessageBox.Show(String.Format("Antenna Share Support Files for Antenna Model: {0} not available!", modelNameFromCmdArgs), "Antenna Share View", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                else
                {
                    MessageBox.Show(String.Format("View Antenna Share Configuration FAILED, Unknown Reason!", modelNameFromCmdArgs), "Antenna Share View", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                Shutdown(1);
            }
        }

        private bool RunProcessAsAdminElevated(string cmdLineArguments)
        {
            bool ret_val = true;

            MessageBox.Show(strMessageNoFolderPermission, "Antenna Share Configuration", MessageBoxButton.OK, MessageBoxImage.Asterisk);

            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.UseShellExecute = true;
            startInfo.WorkingDirectory = Environment.CurrentDirectory;
            startInfo.Arguments = cmdLineArguments;
            startInfo.FileName = System.Reflection.Assembly.GetEntryAssembly().Location;
            startInfo.Verb = "runas";

            try
            {
                Process.Start(startInfo);
            }
            catch (Exception)
            {
                ret_val = false;
            }

            return (ret_val);
        }

        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            System.Windows.MessageBox.Show("Application has encountered a fatal error and cannot continue.\nContact the Garletra Technical Support.", "Antenna Share Configuration", MessageBoxButton.OK, MessageBoxImage.Hand);
            GeneralUtility.WriteToLogExceptionInfo("General Exception ", e.Exception);
            Shutdown(2);
            e.Handled = true;
        }

        private void GetAntShareCfgDataParams(string antShareCfgDataStr, ref string _antModelName, ref byte[] _mapInfoBytes)
        {
            int index = 0;

            if (antShareCfgDataStr.Substring(index, 2) == "01")    // First bytes, 01, is verified as the index indicator for Antenna Model string bytes
            {
                index += 2;
                int antModelLen = Convert.ToInt32(antShareCfgDataStr.Substring(index, 2),16);
                index += 2;

                byte[] bytes = null;

                if (antModelLen > 0)
                {
                    bytes = new Byte[antModelLen];      // Bytes for Antenna Model string
                }
                
                if (bytes != null)
                {
                    for (int i = 0; i < antModelLen; ++i)
                    {
                        bytes[i] = Convert.ToByte(antShareCfgDataStr.Substring(index, 2), 16);
                        if (index < antShareCfgDataStr.Length)
                        {
                            index += 2;
                        }
                    }
                    _antModelName = System.Text.Encoding.Default.GetString(bytes);
                }
            }

            if (antShareCfgDataStr.Substring(index, 2) == "02")     // Second bytes, 02, is for indicating the following bytes are for the AntennaShare data bytes/index
            {
                _mapInfoBytes = new byte[(antShareCfgDataStr.Length - index) / 2];      // The total number of Config data bytes is based on the remaining length of the argument string

                for (int i = 0; i < _mapInfoBytes.Length; ++i)
                {
                    _mapInfoBytes[i] = Convert.ToByte(antShareCfgDataStr.Substring(index, 2), 16);
                if (index < antShareCfgDataStr.Length)
                    {
                    index += 2;
                    }
                }
            }
        }

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [DebuggerNonUserCodeAttribute()]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            base.Startup += new StartupEventHandler(this.Application_Startup);
            DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(this.Application_DispatcherUnhandledException);
            var resourceLocater = new System.Uri("/CRETV2_AntShare_Configuration;component/app.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        /// <summary>
        /// Application Entry Point.
        /// </summary>
        [STAThreadAttribute()]
        [DebuggerNonUserCodeAttribute()]
        [GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public static void Main()
        {
            CRETV2_AntShare_Configuration.App app = new CRETV2_AntShare_Configuration.App();
            app.InitializeComponent();
            app.Run();
        }
    }
}
