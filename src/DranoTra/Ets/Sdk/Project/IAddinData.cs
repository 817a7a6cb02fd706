namespace DranoTra.Ets.Sdk.Project
{
    /// <summary>
    /// Named byte blob stored in the project under the id of the add-in that wrote it.
    /// </summary>
    public interface IAddinData : IProjectRelatedObject
    {
        string AddinId { get; }

        string Name { get; set; }

        byte[] Data { get; set; }
    }
}
