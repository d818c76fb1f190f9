using System;
using VersionEx = ElveRo.PG5.VersionEx;

namespace ElveRo.PG5.DeviceConfigurator.DevDocumentUpdate
{
    public static class UpdateStruct
    {
        /// <summary>
        ///     This method checked the version number of the project with the version of the Config-File.
        ///     If the versions differ, a message id describing the failure is returned.
        /// </summary>
        /// <param name="VProject">Version number of program when saving</param>
        /// <param name="VTemplate">Actual version number of program</param>
        /// <param name="ddProject">Project to update</param>
        /// <returns>Message id on failure, otherwise null</returns>
        public static string UpdateStructVersion(VersionEx VProject, VersionEx VTemplate, DevDocument ddProject)
        {
        // It is important that the namespace AND the class is "UpdateStruct" for reinitialisation

            var xRootProject = ddProject.XmlDoc.DocumentElement;

            // An older saved version maps to the update-failed id and a newer one to the
            // too-recent id. Equal versions fall through and return null, meaning no message.
            switch (VProject.CompareTo(VTemplate))
            {
                case -1:
                    return "@File_FailedToUpdateProject";
                case 0:
                    break;
                case 1:
                    return "@File_FailedProjectVerToRecent";
            }

            return null;
        }
    }
}
