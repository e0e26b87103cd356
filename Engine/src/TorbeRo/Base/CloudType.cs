namespace TorbeRo.Base
{
    /// <summary>
    /// Kind of storage an account points at. Its name is the key of the account images.
    /// </summary>
    public enum CloudType
    {
        NotDefined,
        AmazonS3,
        Any
    }
}
