/*
 * Holds the launcher's file names, install paths and download URLs in one place. The install root
 * depends on the CurrentVersion setting: "NORMAL" uses the parent of the running app's folder, and
 * any other value uses ApplicationData, then the FilePath setting, then ClassSwift.
 */
using System;

namespace ClassSwiftLauncher
{
    internal static class PathProvider
    {
        public static string AppFolderName = "Bin";
        /// <summary>
        /// These are expression-bodied, so they are re-evaluated on every read and follow setting
        /// changes. The plain fields below are fixed once, when the class initializes.
        /// </summary>
        public static string currentVersion => Properties.Settings.Default.CurrentVersion;
        public static bool isNormal => object.Equals(currentVersion, "NORMAL");
        public static string ClassSwiftPath => isNormal ?
                                System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..") :
                                BrinonoClassSwiftPath;

        public static string AppPath => System.IO.Path.Combine(ClassSwiftPath, AppFolderName); 
        public static string DirectoryName = "ClassSwift";
        public static string ExeFileName = "ClassSwift.exe";
        public static string ZipFileName = "ClassSwift.zip";

        public static string LauncherPath => System.IO.Path.Combine(ClassSwiftPath, LauncherFolderName);
        public static string LauncherFolderName = "Launcher";
        public static string LauncherExeFileName = "ClassSwiftLauncher.exe";
        public static string LauncherZipFileName = "ClassSwiftLauncher.zip";

        /// <summary>
        /// Static initializers run in textual order, so DirectoryName must stay declared above this
        /// field; otherwise it would still be null here.
        /// </summary>
        private static string BrinonoClassSwiftPath =System.IO.Path.Combine(
                                System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData),
                                Properties.Settings.Default.FilePath,
                                DirectoryName);
       
        public static string S3FilePath = $"{Properties.Settings.Default.S3Url}{Properties.Settings.Default.AppFile}";
        public static string S3LauncherPath = $"{Properties.Settings.Default.S3Url}{Properties.Settings.Default.LauncherFile}";

       
    }
}
