namespace DranoTra.Ets.Sdk.Project
{
    using System;

    /// <summary>
    /// Project opened in the host, with its default installation and the add-in data store.
    /// </summary>
    public interface IProject : IProjectRelatedObject
    {
        IInstallation DefaultInstallation { get; }

        IRoot Parent { get; }

        DateTime ProjectStart { get; set; }

        string ProjectPassword { get; }

        string ProjectNumber { get; set; }

        ushort ProjectId { get; set; }

        DateTime ProjectEnd { get; set; }

        string Name { get; set; }

        DateTime LastModified { get; }

        DateTime ImportDate { get; }

        bool Hide16BitGroupsFromLegacyPlugins { get; set; }

        string ContractNumber { get; set; }

        string Comment { get; set; }

        /// <summary>
        /// Named byte blobs that add-ins store in the project.
        /// </summary>
        IAddinDataCollection AddinData { get; }
    }
}
