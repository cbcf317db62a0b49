/*
 * Registers a custom URL scheme for the current user under Software\Classes, while subclasses
 * supply the scheme name, description, command line and icon line. CheckAndCorrect is the public
 * entry point: it compares the stored open command with the one the subclass builds now, rewrites
 * the whole scheme key tree when the command differs or is missing, and then checks again. The
 * comparison covers only the command, so a different description or icon alone triggers no
 * rewrite. Errors are logged or swallowed and end as false.
 */
using System;
using Microsoft.Win32;
using Garsatra.Logs;

namespace Garsatra.SystemTools
{
    abstract class URLschemeManager
    {
        #region members and methods
        /// <summary>
        /// Set once by the constructor; subclasses embed it in the command and icon lines, so a
        /// changed executable location changes the expected command.
        /// </summary>
        protected string pathToExe;
        protected abstract string Scheme { get; }
        protected abstract string ProtocolDescription { get;}
        protected abstract string CreateShellOpenLine();
        protected abstract string CreateIconLine();

        protected string Software = "Software";
        protected string SoftwareClasses = "Classes";
        protected string URLprotocolName = "URL Protocol";
        protected string DefaultIcon = "DefaultIcon";
        protected string ShellSubKey = "shell";
        protected string ShellOpen = "open";
        protected string ShellOpenCommand = "command";
        /// <summary>
        /// Subclasses append this to the executable path in the DefaultIcon value.
        /// </summary>
        protected int ProgramIconNumber = 32512;
        #endregion

        public URLschemeManager(string thePathToExe)
        {
            pathToExe = thePathToExe;
        }

        /// <summary>
        /// Opens Software, Classes, the scheme, shell, open and command read-only in turn; a
        /// missing key at any level leaves the result false. The result is true only when the
        /// command's default value equals CreateShellOpenLine exactly.
        /// </summary>
        protected bool CheckLocalRegistryHandler()
        {
            bool theResult = false;
            try
            {
                using (RegistryKey root = Registry.CurrentUser)
                {
                    RegistryKey regSoftKey = root.OpenSubKey(Software);
                    if (regSoftKey != null)
                    {
                        RegistryKey classKey = regSoftKey.OpenSubKey(SoftwareClasses);
                        if (classKey != null)
                        {
                            RegistryKey schemeKey = classKey.OpenSubKey(Scheme);
                            if (schemeKey != null)
                            {
                                RegistryKey shellKey = schemeKey.OpenSubKey(ShellSubKey);
                                if (shellKey != null)
                                {
                                    RegistryKey openKey = shellKey.OpenSubKey(ShellOpen);
                                    if (openKey != null)
                                    {
                                        RegistryKey commandKey = openKey.OpenSubKey(ShellOpenCommand);
                                        if (commandKey != null)
                                        {
                                            // A missing default value reads as null, which never
                                            // equals the built line.
                                            if ((string)commandKey.GetValue("") == CreateShellOpenLine())
                                            {
                                                theResult = true;
                                            }
                                        }
                                        openKey.Close();
                                    }
                                    shellKey.Close();
                                }
                                schemeKey.Close();
                            }
                            classKey.Close();
                        }
                        regSoftKey.Close();
                    }
                    root.Close();
                }
            }
            catch
            {
                theResult = false;
            }
            return theResult;
        }
        /// <summary>
        /// CreateSubKey opens existing keys or creates missing ones, so this both creates the entry
        /// and overwrites older values in place; true means the command value was written.
        /// </summary>
        protected bool WriteLocalRegistryHandler()
        {
            bool theResult = false;
            try
            {
                using (RegistryKey root = Registry.CurrentUser)
                {
                    using (RegistryKey regSoft = root.CreateSubKey(Software))
                    {
                        using (RegistryKey classKey = regSoft.CreateSubKey(SoftwareClasses))
                        {
                            using (RegistryKey schemeKey = classKey.CreateSubKey(Scheme))
                            {
                                schemeKey.SetValue("", ProtocolDescription);
                                // The empty "URL Protocol" value is what makes Windows treat the
                                // key as a URL scheme handler rather than a file type.
                                schemeKey.SetValue(URLprotocolName, "");
                                using (RegistryKey defaultIconKey = schemeKey.CreateSubKey(DefaultIcon))
                                {
                                    defaultIconKey.SetValue("", CreateIconLine());
                                }
                                using (RegistryKey shellKey = schemeKey.CreateSubKey(ShellSubKey))
                                {
                                    using (RegistryKey openKey = shellKey.CreateSubKey(ShellOpen))
                                    {
                                        using (RegistryKey commandKey = openKey.CreateSubKey(ShellOpenCommand))
                                        {
                                            commandKey.SetValue("", CreateShellOpenLine());
                                            theResult = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteExceptionToLog("URLschemeManager.WriteLocalRegistryHandler", ex);
            }
            return theResult;
        }

        /// <summary>
        /// Never throws; unexpected exceptions are logged and reported as false.
        /// </summary>
        public bool CheckAndCorrect()
        {
            try
            {
                return TryCheckAndCorrect();
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteExceptionToLog("URLschemeManager.CheckAndCorrect", ex);
                return false;
            }
        }

        /// <summary>
        /// The return value of WriteLocalRegistryHandler is not used; the second check decides, so
        /// success means the command reads back exactly as built.
        /// </summary>
        private bool TryCheckAndCorrect()
        {
            bool result = CheckLocalRegistryHandler();
            if (!result)
            {
                WriteLocalRegistryHandler();
                result = CheckLocalRegistryHandler();
            }
            return result;
        }
    }
}
