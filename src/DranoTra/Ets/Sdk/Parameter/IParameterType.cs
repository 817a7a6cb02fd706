namespace DranoTra.Ets.Sdk.Parameter
{
    /// <summary>
    /// Type of a parameter.
    /// </summary>
    public interface IParameterType
    {
    }
}
