using VersionEx = ElveRo.PG5.VersionEx;

namespace ElveRo.PG5.DeviceConfigurator.DevDocumentUpdate
{
    /// <summary>
    /// Brings the content of a device document (its modules and their properties) up to the
    /// templates' content version.
    /// </summary>
    public static class UpdateContent
    {
        /// <summary>
        /// A document older than the templates (or any document when forced) is rebuilt as a new
        /// device of its type that takes over its modules and settings (DevDocument.UpdateNewDeviceType),
        /// so properties the templates added since get their defaults.
        /// </summary>
        /// <param name="VProject">Content version the document was saved with</param>
        /// <param name="VTemplate">Content version of the templates</param>
        /// <param name="ddProject">Document to update</param>
        /// <param name="force">Rebuild even when the versions are equal</param>
        /// <returns>"@File_MajorUpdate" or "@File_MinorUpdate" after an update, the message id of a
        /// document newer than the templates, otherwise null</returns>
        public static string UpdateContentVersion(VersionEx VProject, VersionEx VTemplate, DevDocument ddProject, bool force)
        {
            int compare = VProject.CompareTo(VTemplate);
            if (compare > 0)
            {
                return "@File_FailedProjectVerToRecent";
            }
            if (compare == 0 && !force)
            {
                return null;
            }

            DevDocument updated = new DevDocument(ddProject.ObjectManager);
            if (!updated.New(ddProject.DeviceName))
            {
                return "@File_FailedToUpdateProject";
            }
            updated.UpdateNewDeviceType(ddProject);
            ddProject.XmlDoc = updated.XmlDoc;
            updated.XmlDoc = new System.Xml.XmlDocument();
            updated.Close();
            ddProject.IsModified = true;

            bool major = VProject.Major != VTemplate.Major || VProject.Minor != VTemplate.Minor;
            return major ? "@File_MajorUpdate" : "@File_MinorUpdate";
        }
    }
}
