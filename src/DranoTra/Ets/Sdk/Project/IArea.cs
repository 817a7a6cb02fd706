namespace DranoTra.Ets.Sdk.Project
{
    /// <summary>
    /// Area of the installation topology. Address 0 has no tree node of its own.
    /// </summary>
    public interface IArea : IProjectRelatedObjectWithPuid
    {
        ushort Address { get; set; }

        string Comment { get; set; }

        string Description { get; set; }

        ILineCollection Lines { get; }

        string Name { get; set; }

        IInstallation Parent { get; }

        IAreaCollection ParentCollection { get; }
    }
}
